using System;
using System.Runtime.InteropServices;
using QuadaRo.Patching;
using QuadaRo.Patching.UI;

namespace PatchingHost
{
    /// <summary>
    /// Does the platform's part with the two patching COM objects (created here as .NET objects):
    /// check, show the view, apply the downloaded patch. Windows only (Windows Installer, user32).
    /// </summary>
    static class Program
    {
        private const uint WM_PATCHING = 0x8000 + 1; // WM_APP + 1
        private const uint PM_REMOVE = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public int x, y;
        }

        [DllImport("user32.dll")]
        private static extern bool PeekMessage(out MSG msg, IntPtr hWnd, uint filterMin, uint filterMax, uint remove);

        [STAThread]
        static void Main()
        {
            ICheckForUpdates check = new UpdateCheck();
            check.Init(WM_PATCHING);
            check.CheckForUpdates(true);
            MSG msg;
            if (PeekMessage(out msg, IntPtr.Zero, WM_PATCHING, WM_PATCHING, PM_REMOVE))
            {
                Console.WriteLine("Reported: " + (ReportedState)(int)msg.wParam);
            }

            // No window of its own: the view posts the chosen action to this thread.
            UpdateViewInterface view = new UpdateView();
            view.DisplayView(false, IntPtr.Zero, WM_PATCHING);
            if (PeekMessage(out msg, IntPtr.Zero, WM_PATCHING, WM_PATCHING, PM_REMOVE)
                && (PatchItemAction)(int)msg.wParam == PatchItemAction.Apply)
            {
                Console.WriteLine("ApplyLatest: " + check.ApplyLatest(IntPtr.Zero));
            }
            check.Uninit();
        }
    }
}
