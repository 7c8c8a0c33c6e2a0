/*
 * Backs up and restores the MyWork workarea under the install directory, and checks import file
 * extensions. Backup copies each listed workarea file that exists, plus every top-level file of
 * MyWork\Bin, into one flat folder per active configuration. Restore copies the listed files back
 * and rebuilds Bin from only the *.ell files in that folder. Import calls IsValidImportFile before
 * importing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using com.quadaro.commons;
using System.Security;

namespace PelveRix.EasyLanguage
{
    public static class Utils
    {
        /// <summary>
        /// Fixed set of workarea files that backup and restore handle; other files in MyWork are
        /// neither saved nor restored, apart from the Bin contents.
        /// </summary>
        public static string[] workareaFiles = { "SWRKArea.wrk", 
                                                 "PWRKArea.wrk", 
                                                 "MWRKArea.wrk", 
                                                 "MCATArea.wrk", 
                                                 "MBIFuncs.wrk", 
                                                 "DWRKArea.wrk", 
                                                 "CWRKArea.wrk" };

        private const string elLibraryName = "orlib20.dll";
        private const string elLibraryNameDebug = "orlib20d.dll";

        public static string GetEasyLanguageLibraryName()
        {
            return elLibraryName;
        }

        public static string GetEasyLanguageLibraryPath()
        {
            return Path.Combine(GeneralUtils.GetInstallDirectory(), "Program");
        }

        /// <summary>
        /// Backup root made of the application data folder, a fixed subfolder and the full active
        /// configuration name, so each configuration keeps a separate backup.
        /// </summary>
        public static string GetBackupWorkareadDirectory()
        {
            return GeneralUtils.GetApplicationDataDirectory()
                                    + @"\EasyLanguage Workarea Backup\"
                                    + GeneralUtils.GetActiveConfigurationFull();
        }

        public static void BackupWorkarea()
        {
            Trace.TraceInformation("Backing up workarea for build: " + GeneralUtils.GetActiveConfigurationFull() + ", Please wait ...", "EasyLanguage.Utils.BackupWorkarea");

            BackupWorkarea(GetBackupWorkareadDirectory());

            Trace.TraceInformation("Backup completed.", "EasyLanguage.Utils.BackupWorkarea");
        }

        /// <summary>
        /// Creates the backup folder if needed, copies the listed files, then the Bin files;
        /// same-named files already in the backup are overwritten.
        /// </summary>
        public static void BackupWorkarea(string backupLocation)
        {
            if (!Directory.Exists(backupLocation))
            {
                Directory.CreateDirectory(backupLocation);
            }
            foreach (string workareaFile in workareaFiles)
            {
                BackupWorkareaFile(workareaFile, backupLocation);
            }
            BackupWorkareaBin(backupLocation);
        }

        /// <summary>
        /// Wipes the current Bin folder completely before copying. Directory.Delete throws if Bin
        /// does not exist, and only *.ell files from the backup are restored. Without a backup
        /// folder the Bin folder is left as it is.
        /// </summary>
        public static void RestoreWorkareaBin(string backupLocation)
        {
            if (!Directory.Exists(backupLocation))
                return;
            string binLocation = GetCurrentWorkareaDirectory() + @"\Bin";
            Directory.Delete(binLocation, true);
            Directory.CreateDirectory(binLocation);
            if (Directory.Exists(binLocation))
            {
                // Bin files and workarea files share one backup folder, so the *.ell filter is
                // what keeps the .wrk copies out of Bin.
                string[] files = Directory.GetFiles(backupLocation, "*.ell");
                string binTarget;
                foreach (string sourceFile in files)
                {
                    binTarget = Path.Combine(binLocation, Path.GetFileName(sourceFile));
                    File.Copy(sourceFile, binTarget);
                    GeneralUtils.WaitToLoad(binTarget, 5000); // give a max of 5 seconds to open
                }
            }
        }

        public static void RestoreWorkarea()
        {
            RestoreWorkarea(GetBackupWorkareadDirectory());
        }

        /// <summary>
        /// Does nothing when the install directory is missing; otherwise restores each listed file
        /// found in the backup, then rebuilds Bin.
        /// </summary>
        public static void RestoreWorkarea(string backupLocation)
        {
            if (Directory.Exists(GeneralUtils.GetInstallDirectory()))
            {
                foreach (string workareaFile in workareaFiles)
                {
                    RestoreWorkareaFile(workareaFile, backupLocation);
                }
                RestoreWorkareaBin(backupLocation);
            }
        }

        public static string GetCurrentWorkareaDirectory()
        {
            return GeneralUtils.GetInstallDirectory() + @"\MyWork";
        }

        /// <summary>
        /// A missing source file is skipped, so a backup may hold only some of the listed files.
        /// </summary>
        public static void BackupWorkareaFile(string workareaFileName, string backupLocation)
        {
            string source = GetCurrentWorkareaDirectory() + @"\" + workareaFileName;
            if (File.Exists(source))
            {
                FileInfo fi = new FileInfo(source);
                string target = backupLocation + @"\" + workareaFileName;
                fi.CopyTo(target, true);
            }
        }

        /// <summary>
        /// Copies only files directly inside Bin, not its subfolders, into the backup root next to
        /// the workarea files, overwriting earlier copies.
        /// </summary>
        public static void BackupWorkareaBin(string backupLocation)
        {
            string source = GetCurrentWorkareaDirectory() + @"\Bin";
            if (Directory.Exists(source))
            {
                string[] files = Directory.GetFiles(source);
                foreach (string file in files)
                {
                    File.Copy(file, Path.Combine(backupLocation, Path.GetFileName(file)), true);
                }
            }
        }

        /// <summary>
        /// A file absent from the backup leaves the current workarea copy as it is.
        /// </summary>
        public static void RestoreWorkareaFile(string workareaFileName, string backupLocation)
        {
            string source = backupLocation + @"\" + workareaFileName;
            if (File.Exists(source))
            {
                FileInfo fi = new FileInfo(source);
                string target = GetCurrentWorkareaDirectory() + @"\" + workareaFileName;
                fi.CopyTo(target, true);
                GeneralUtils.WaitToLoad(target, 5000); // give a max of 5 seconds to open
            }
        }

        /// <summary>
        /// Case-insensitive through ToUpper, so report.eld passes; a file with no extension has an
        /// empty Extension and fails.
        /// </summary>
        public static bool IsValidImportFile(FileInfo fileToImport)
        {
            return fileToImport.Extension.ToUpper() == ".ELD"
                || fileToImport.Extension.ToUpper() == ".ELS"
                || fileToImport.Extension.ToUpper() == ".ELA";
        }
    }
}
