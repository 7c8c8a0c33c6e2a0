/*
 * Wraps one directory path with helpers that list, move and delete it, pack its subfolders into a
 * cabinet file, and unpack cabinet files into a folder. Instance members work on Path, which must
 * be set before use. Delete clears Path, and MoveTo replaces it with the new location. Packing
 * uses the CabLib library. The public static ProcessCabFiles unpacks with CabInfo, while
 * _ProcessCabFiles uses CabLib and then polls the folder until extraction settles. MoveTo gets its
 * destination from BuildTargetPath.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using com.quadaro.commons;
using Microsoft.Deployment.Compression.Cab;

namespace PelveRix.IO
{
    public class NetworkDirectory
    {
        public const string targetRoot="Root";
        protected string path;

        /// <summary>
        /// Returns a fixed subfolder of the machine-wide application data folder, creating it on
        /// the first call so callers can write into it straight away.
        /// </summary>
        public static string GetApplicationDataDirectory()
        {
            string dataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            dataDir = System.IO.Path.Combine(dataDir, "QuadaRo");
            if (!Directory.Exists(dataDir))
                Directory.CreateDirectory(dataDir);
            return dataDir;
        }

        /// <summary>
        /// Directories and Files query the file system on every access and return full paths of the
        /// entries directly under Path only.
        /// </summary>
        public string[] Directories
        {
            get { return Directory.GetDirectories(Path); }
        }

        public string[] Files
        {
            get { return Directory.GetFiles(Path); }
        }

        public string ParentDirectory
        {
            get { return Directory.GetParent(Path).FullName; }
        }

        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }

        /// <summary>
        /// Removes the directory and all its contents, then clears path, so later members see a
        /// null Path.
        /// </summary>
        public void Delete()
        {
            Directory.Delete(Path, true);
            path = null;
        }

        /// <summary>
        /// Packs the immediate subdirectories of Path; files lying directly in Path are not
        /// included.
        /// </summary>
        public virtual void ToCab(string filePath)
        {
            this.ToCab(filePath, this.Directories);
        }


		public virtual void ToCab( string filePath, string[] dirs )
		{
			CabLib.Compress compressor = new CabLib.Compress();
			ArrayList oFiles = new ArrayList();

			//Get the list of files.  Since CabLib wants them addressed individually, iterate through each file and create a string array of a specific layout
			foreach ( string dir in dirs )
			{
				// Only files directly inside each listed folder are taken; deeper subfolders are
				// not searched.
				foreach ( string file in System.IO.Directory.GetFiles( dir ) )
				{
					string[] fileEntry = new string[2];

					//Because CabLib wants both absolute path, as well as relative path within the cab, we have to do some funky parsing of the full path to make this
					//work correctly
					fileEntry[0] = file;		//Leaving full path here
					// The name inside the cab is the parent folder plus the file name, so
					// C:\data\A\x.txt is stored as A\x.txt, keeping one folder level per entry.
					fileEntry [1] = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(file)) + "\\" +System.IO.Path.GetFileName(file);       //Full relative path from where we currently are

					oFiles.Add(fileEntry);
				}
			}

			compressor.CompressFileList( oFiles , filePath ,0);
				
		}
        
        /// <summary>
        /// Depth-first: the files of every subfolder are added before those of root itself,
        /// collecting the whole tree into files.
        /// </summary>
        private static void getAllFilesInFolder(List<FileInfo> files, DirectoryInfo root)
        {
            DirectoryInfo[] dirs = root.GetDirectories();

            foreach (DirectoryInfo dir in dirs)
            {
                getAllFilesInFolder(files, dir);
            }

            files.AddRange(root.GetFiles());
        }


        public static void _ProcessCabFiles(FileInfo[] files, string path)
        {
            CabLib.Extract extract;

            foreach (FileInfo file in files)
            {
                if (file.Extension.ToUpper() == ".CAB")
                {
                    System.Diagnostics.Trace.TraceInformation("File " + file.FullName + " to be extracted to " + path);

                    extract = new CabLib.Extract();
                    extract.ExtractFile(file.FullName, path);
                    int fileCount=0;
                    int lastCount=0;

                    List<FileInfo> fileList = new List<FileInfo>();
                    DirectoryInfo di = new DirectoryInfo(path);

                    // Waits for extraction to settle by recounting the whole tree under path every
                    // two seconds, stopping once two consecutive counts match. The first
                    // comparison is against 0, so an empty folder stops after one sleep, while a
                    // folder that ends up with 5 files needs the counts 5 and then 5, which takes
                    // at least two sleeps. Files already in path before extraction are counted
                    // too.
                    do
                    {
                        fileCount = lastCount;
                        System.Threading.Thread.Sleep(2000);
                        fileList.Clear();
                        getAllFilesInFolder(fileList, di);
                        lastCount = fileList.Count;
                    }
                    while (lastCount != fileCount);

                    System.Diagnostics.Trace.TraceInformation("File " + file.FullName + " has been extracted to " + path);
                    extract = null;
                }
            }
        }

        public static void ProcessCabFiles(FileInfo[] files, string path)
        {

            foreach (FileInfo file in files)
            {
                // The extension test is case-insensitive, so .cab and .Cab files are unpacked and
                // all other files are skipped.
                if (file.Extension.ToUpper() == ".CAB")
                {
                    CabInfo cab = new CabInfo(file.FullName);

                    List<string> fileNames = new List<string>();

                    System.Array.ForEach<FileInfo>(files, (fi) =>
                        {
                            fileNames.Add(fi.FullName);
                        }
                        );

                    // The destination is created first so Unpack has a folder to write into.
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    
                    cab.Unpack(path);

                    System.Diagnostics.Trace.TraceInformation("File " + file.FullName + " has been extracted to " + path);
                }
            }
        }

        /// <summary>
        /// Turns the current listing of Path into FileInfo objects and unpacks any cabinets found
        /// there back into Path itself.
        /// </summary>
        public virtual void ProcessCabFiles()
        {
            FileInfo[] files = new FileInfo[Files.Length];
            int index = 0;

            foreach (string file in Files)
            {
                files[index++] = new FileInfo(file);
            }

            ProcessCabFiles(files, path);
        }

        public string[] GetFiles(string searchPattern)
        {
            return Directory.GetFiles(Path,searchPattern);
        }

        public virtual void FillProperties(object objectPropertiesTarget)
        {
            throw new NotImplementedException();
        }

        public virtual bool LoadFromTargetRoot(string target)
        {
            throw new NotImplementedException();
        }

        public virtual void MoveTo(string target)
        {
            MoveTo(target, false);
        }

        /// <summary>
        /// Does nothing when Path does not exist on disk. The destination comes from
        /// BuildTargetPath, whose base version throws NotImplementedException, so a move happens
        /// only through a type that overrides it.
        /// </summary>
        public virtual void MoveTo(string target, bool deletePrevPath)
        {
            if (Directory.Exists(Path))
            {
                string currPath = Path;
                string newPath = BuildTargetPath(target);
                // The destination's parent is created first because Directory.Move needs it to
                // exist.
                string newParent = System.IO.Directory.GetParent(newPath).FullName;

                // move it recursively
                //
                if (!Directory.Exists(newParent))
                {
                    Directory.CreateDirectory(newParent);
                }

                // if it already exists and is empty, delete it!
                //
                if (Directory.Exists(newPath))
                {
                    // Directory.Move fails when the destination exists, so an empty leftover
                    // folder is removed first; a non-empty one is kept, and the move then throws.
                    string[] theFiles = Directory.GetFiles(newPath);
                    string[] theDirs = Directory.GetDirectories(newPath);
                    if (theDirs.Length + theFiles.Length == 0)
                    {
                        Directory.Delete(newPath);
                    }
                }
                Directory.Move(currPath, newPath);

                // The move removes the source, so this delete only acts if the old path exists
                // again; Directory.Delete here is not recursive and fails on a non-empty folder.
                if (deletePrevPath && Directory.Exists(path))
                {
                    Directory.Delete(path);
                }

                path = newPath;
            }
        }

        protected virtual string BuildTargetPath(string target)
        {
            throw new NotImplementedException();
        }

        public NetworkDirectory()
        {
        }

    }
}
