/*
 * Declares a COM-visible dual interface for an update checker with fixed dispatch IDs, plus a
 * callback delegate taking a ReportedState and a patch job state enum.
 */
using System;
using System.Runtime.InteropServices;

namespace QuadaRo.Patching
{
	public delegate void ShowBaloon(ReportedState state);

	public enum ReportedState
	{
		Available,
		Downloaded
	}

	public enum PatchJobState
	{
		/// <summary>
		/// Each value is set explicitly, starting at zero for not found, so the numbers stay fixed
		/// for COM callers.
		/// </summary>
		TSPATCH_NOTFOUND = 0,
		TSPATCH_ACTIVE   = 1,
		TSPATCH_TRANSFERRED = 2,
		TSPATCH_FINALIZED = 3,
		TSPATCH_SUSPENDED = 4,
		TSPATCH_ERROR = 5
	}

	/// <summary>
	/// COM clients bind to this Guid and to the DispIds below, so changing any of them breaks
	/// existing callers.
	/// </summary>
	[Guid("A8E174EB-25D4-43b6-B586-541B950A888D")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface ICheckForUpdates
	{
		[DispId(1)]
		void Init(UInt32 Msg);
		
		[DispId(2)]
		void CheckForUpdates(bool downloadAvailable);

		[DispId(3)]
		int ApplyLatest(IntPtr hWnd);

		[DispId(4)]
		void Uninit();
	}
}
