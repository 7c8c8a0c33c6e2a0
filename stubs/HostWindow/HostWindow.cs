// Stand-in for the native side of the platform's trade bar host window that 021_ATL reaches:
// the window itself (CZentaVexWnd) is the platform's native code and is only pointed at, and
// the value slot helpers copy or clear a four-byte slot.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct CZentaVexWnd
{
}

public static unsafe class Module1
{
    public static void CopySlot(void* destination, void* source)
    {
        *(int*)destination = *(int*)source;
    }

    public static void ClearSlot(void* slot)
    {
        *(int*)slot = 0;
    }
}
