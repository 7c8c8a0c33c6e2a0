using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using QuadaRo.Patching.Package;
using UpdateCheckObject.QuadaRo.Patching.Services;

namespace QuadaRo.Patching.UI
{
    /// <summary>
    /// The platform's update view: lists the installed patches and the one that applies, and
    /// offers its action.
    /// </summary>
    [ComVisible(true)]
    [Guid("EA2F3084-5B5C-4B75-878B-555252F0CED6")]
    [ClassInterface(ClassInterfaceType.None)]
    public class UpdateView : UpdateViewInterface
    {
        private const uint MB_OK = 0, MB_YESNO = 4;
        private const int IDYES = 6;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int MessageBox(IntPtr hWnd, string text, string caption, uint type);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// downloadAvailable: a download has come in, so the download folder is scanned again.
        /// When the user takes the offered action (Apply or Download), Msg is posted to hWnd with
        /// the PatchItemAction as wParam. Returns the message box's answer (IDOK, IDYES, IDNO).
        /// </summary>
        public int DisplayView(bool downloadAvailable, IntPtr hWnd, UInt32 Msg)
        {
            string productCode = Utility.ProductCode;
            Version version = Utility.GetProductVersion(productCode);
            KeyValuePair<PatchInfo, Info> latest = ApplicablePatches.GetApplicablePatches(productCode, version.ToString(), version.Build, downloadAvailable);

            StringBuilder text = new StringBuilder();
            foreach (Info installed in ApplicablePatches.InstalledPatches.Values)
            {
                text.AppendLine(installed.Sequence + ": " + PatchItemState.Applied);
            }
            PatchItemAction action = PatchItemAction.Unavailable;
            if (latest.Value != null)
            {
                text.AppendLine(latest.Value.Sequence + ": " + PatchItemState.NotAppliedDownloaded);
                action = PatchItemAction.Apply;
            }
            else if (latest.Key != null)
            {
                text.AppendLine(latest.Key.SequenceNo + ": " + PatchItemState.Available);
                action = PatchItemAction.Download;
            }

            if (action == PatchItemAction.Unavailable)
            {
                return MessageBox(hWnd, text.ToString(), "Updates", MB_OK);
            }
            int answer = MessageBox(hWnd, text.AppendLine().Append(action).Append('?').ToString(), "Updates", MB_YESNO);
            if (answer == IDYES)
            {
                PostMessage(hWnd, Msg, (IntPtr)action, IntPtr.Zero);
            }
            return answer;
        }
    }
}
