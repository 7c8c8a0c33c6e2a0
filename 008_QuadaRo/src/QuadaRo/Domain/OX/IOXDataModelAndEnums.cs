/*
 * Declares the contract for an order-entry data model and two enums with explicit numeric codes.
 * The model covers initialising and sending an order, populating an order bar, and fetching
 * accounts, durations, routes, order types, actions and preferences. It also covers cancelling and
 * closing positions, whose outcomes come from separate status getters. Boolean results are
 * marshalled as one-byte values, with failure text returned through strError where declared.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using QuadaRo.Domain.OX.Managed;

namespace QuadaRo.Domain.OX
{
	public enum AssetType
	{
		IndexOption = 8,
		StockOption = 3,
		Forex = 12,
		Future = 0,
		Equity = 2
	}

	public interface IOXDataModel
	{
		void InitOrder(out Order order);

		[return: MarshalAs(UnmanagedType.U1)]
		bool SendOrder(out string strError);

		[return: MarshalAs(UnmanagedType.U1)]
		bool PopulateOrderBar(out string strError);

		[return: MarshalAs(UnmanagedType.U1)]
		bool GetAccounts(out CollectionProperty<SimpleClassProperty<string>> Accounts);

		[return: MarshalAs(UnmanagedType.U1)]
		bool GetDurations(out CollectionProperty<SimpleClassProperty<string>> Durations, int lCategory);

		[return: MarshalAs(UnmanagedType.U1)]
		bool GetRoutes(out CollectionProperty<SimpleClassProperty<string>> Routes, int lCategory);

		[return: MarshalAs(UnmanagedType.U1)]
		bool GetPreferences(out Preferences prefs);

		[return: MarshalAs(UnmanagedType.U1)]
		bool GetOrderTypes(out CollectionProperty<SimpleClassProperty<string>> OrderTypes);

		[return: MarshalAs(UnmanagedType.U1)]
		bool GetOrderActions(out CollectionProperty<SimpleClassProperty<string>> OrderActions);

		void CancelOrderForSymbol();

		SimpleValueProperty<int> GetCancelActionStatus();

		[return: MarshalAs(UnmanagedType.U1)]
		bool ClosePosition(out string strError);

		SimpleValueProperty<int> GetClosePositionActionStatus();
	}

	public enum TrailStopType
	{
		MinMove = 3,
		Percent = 2,
		Absolute = 1
	}
}
