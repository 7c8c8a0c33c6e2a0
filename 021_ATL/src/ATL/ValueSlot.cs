using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace ATL
{
	/// <summary>
	/// Fixed four-byte sequential layout keeps this struct the same size as its native counterpart,
	/// so pointers can be passed across.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct ValueSlot
	{

		[SpecialName]
		public static unsafe void AssignFrom(ValueSlot* p, ValueSlot* t)
		{
			Module1.CopySlot(p, t);
		}

		[SpecialName]
		public static unsafe void Reset(ValueSlot* p)
		{
			Module1.ClearSlot(p);
		}
	}
}
