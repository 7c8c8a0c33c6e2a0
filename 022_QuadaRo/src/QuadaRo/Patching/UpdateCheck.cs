using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Microsoft.Deployment.WindowsInstaller;
using QuadaRo.Patching.Package;
using QuadaRo.Patching.UI;
using UpdateCheckObject.QuadaRo.Patching.Services;

namespace QuadaRo.Patching
{
	/// <summary>
	/// The platform's update check: reports what applies as the message given to Init, and applies
	/// the downloaded patch after the backup prompt.
	/// </summary>
	[ComVisible(true)]
	[Guid("8895345F-5F22-4309-9F5C-9EB11058E781")]
	[ClassInterface(ClassInterfaceType.None)]
	public class UpdateCheck : ICheckForUpdates
	{
		private ShowBaloon showBaloon;

		[DllImport("kernel32.dll")]
		private static extern uint GetCurrentThreadId();

		[DllImport("user32.dll")]
		private static extern bool PostThreadMessage(uint threadId, uint msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Each report is posted as Msg, with the ReportedState as wParam, to the thread that called Init.
		/// </summary>
		public void Init(UInt32 Msg)
		{
			uint threadId = GetCurrentThreadId();
			showBaloon = state => PostThreadMessage(threadId, Msg, (IntPtr)state, IntPtr.Zero);
		}

		/// <summary>
		/// downloadAvailable: a download has come in, so the download folder is scanned again.
		/// </summary>
		public void CheckForUpdates(bool downloadAvailable)
		{
			string productCode = Utility.ProductCode;
			Version version = Utility.GetProductVersion(productCode);
			KeyValuePair<PatchInfo, Info> patches = ApplicablePatches.GetApplicablePatches(productCode, version.ToString(), version.Build, downloadAvailable);
			if (patches.Value != null)
			{
				showBaloon?.Invoke(ReportedState.Downloaded);
			}
			else if (patches.Key != null)
			{
				showBaloon?.Invoke(ReportedState.Available);
			}
		}

		/// <summary>
		/// Returns 0 once the downloaded patch is applied, 1 when the user chose to open preferences
		/// to back up first (nothing is applied), -1 when no downloaded patch applies or the prompt
		/// was closed.
		/// </summary>
		public int ApplyLatest(IntPtr hWnd)
		{
			string productCode = Utility.ProductCode;
			Info latest = ApplicablePatches.GetApplicableLocalPatch(productCode, Utility.GetProductVersion(productCode).Build, true);
			if (latest == null)
			{
				return -1;
			}

			BackupPromptWindow prompt = new BackupPromptWindow();
			new WindowInteropHelper(prompt).Owner = hWnd;
			if (prompt.ShowDialog() != true)
			{
				return -1;
			}
			if (prompt.LaunchPreferences)
			{
				return 1;
			}

			Installer.ApplyPatch(latest.FilePath, null);
			return 0;
		}

		/// <summary>
		/// Nothing more is reported after Uninit.
		/// </summary>
		public void Uninit()
		{
			showBaloon = null;
		}
	}
}
