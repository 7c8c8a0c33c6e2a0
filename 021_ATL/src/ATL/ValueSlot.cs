/*
 * Holds a four-byte native value and offers static pointer helpers that copy one slot into another
 * or clear a slot, both passing straight through to Module1.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace ATL
{
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct ValueSlot
	{

		[SpecialName]
		public static unsafe void AssignFrom(ValueSlot* slot, ValueSlot* source)
		{
			Module1.CopySlot(slot, source);
		}

		[SpecialName]
		public static unsafe void Reset(ValueSlot* slot)
		{
			Module1.ClearSlot(slot);
		}
	}
}
