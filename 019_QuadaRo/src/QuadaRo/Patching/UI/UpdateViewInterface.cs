/*
 * Declares a dual COM interface that COM clients can call, early- or late-bound, to display an
 * update view.
 */
using System;
using System.Runtime.InteropServices;

namespace QuadaRo.Patching.UI
{
    [ComVisible(true)]
    [Guid("DAF925D6-97E3-42dd-AC6C-4F469C593527")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface UpdateViewInterface
    {
        /// <summary>
        /// The fixed DispId 1 is the identifier late-bound callers use to invoke DisplayView.
        /// </summary>
        [DispId(1)]
        int DisplayView(bool downloadAvailable, IntPtr hWnd, UInt32 Msg);

    }
}
