// Stand-in for CabLib, the CAB compression library that PelveRix.IO.NetworkDirectory calls
// (Compress.CompressFileList, Extract.ExtractFile). It hands the work on to the gcab command.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CabLib
{
    public class Compress
    {
        /// <summary>
        /// Writes one cabinet holding the listed files. Each entry is a string[2]: the file's full
        /// path, then its path inside the cabinet (with backslashes). splitSize 0 means one cabinet.
        /// </summary>
        public void CompressFileList(ArrayList fileList, string cabFile, int splitSize)
        {
            // gcab stores each file under the path it is given, so the files are laid out under a
            // staging folder by their cabinet paths first.
            string stage = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                List<string> args = new List<string> { "-c", "-z", Path.GetFullPath(cabFile) };
                foreach (string[] entry in fileList)
                {
                    string name = entry[1].Replace('\\', '/');
                    string staged = Path.Combine(stage, name);
                    Directory.CreateDirectory(Path.GetDirectoryName(staged));
                    File.Copy(entry[0], staged);
                    args.Add(name);
                }
                Gcab.Run(stage, args);
            }
            finally
            {
                if (Directory.Exists(stage))
                    Directory.Delete(stage, true);
            }
        }
    }

    public class Extract
    {
        /// <summary>
        /// Extracts every file of the cabinet under targetDir, keeping the folders stored in it.
        /// </summary>
        public void ExtractFile(string cabFile, string targetDir)
        {
            Gcab.Run(null, new List<string> { "-x", "-C", targetDir, Path.GetFullPath(cabFile) });
        }
    }

    internal static class Gcab
    {
        internal static void Run(string workingDirectory, List<string> args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("gcab", "\"" + string.Join("\" \"", args) + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            if (workingDirectory != null)
                psi.WorkingDirectory = workingDirectory;
            using (Process gcab = Process.Start(psi))
            {
                string error = gcab.StandardError.ReadToEnd();
                gcab.WaitForExit();
                if (gcab.ExitCode != 0)
                    throw new IOException("gcab failed: " + error);
            }
        }
    }
}
