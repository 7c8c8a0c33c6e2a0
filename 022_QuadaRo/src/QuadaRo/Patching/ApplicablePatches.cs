using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using QuadaRo.Patching.Package;
using UpdateCheckObject.QuadaRo.Patching.Services;

namespace QuadaRo.Patching
{
    /// <summary>
    /// Static cache shared by every caller; nothing here locks it, so calls are expected from one
    /// thread at a time.
    /// </summary>
    public static class ApplicablePatches
    {
        /// <summary>
        /// Stays null until the first build, so installed patches are read from Windows Installer
        /// only once per process; refresh only rescans the download folder.
        /// </summary>
        private static SortedDictionary<Version, Info> installedSequences = null;
        // This variable would save all the Local Patched MSPs
        // even if they are out of sequence with the RTM
        // We need this to keep track of everything that's installed.
        private static SortedDictionary<Version, Info> allLocalSequences = new SortedDictionary<Version, Info>();
        /// <summary>
        /// Worked out again on every refresh that finds the cache folder, from every download in it
        /// that is newer than the last installed patch.
        /// </summary>
        private static Info applicableLocalPatch = null;

        public static SortedDictionary<Version, Info> InstalledPatches
        {
            get
            {
                return installedSequences;
            }
        }

        // This only grabs one local patch: the highest
        public static Info GetApplicableLocalPatch(string productCode, int RTMBuild, bool refresh)
        {
            buildLocalList(productCode, RTMBuild, refresh, ref installedSequences, ref allLocalSequences, ref applicableLocalPatch);
            return applicableLocalPatch;                
        }

        private static void buildLocalList(string productCode, int RTMBuild, bool refresh, ref SortedDictionary<Version, Info> installed, ref SortedDictionary<Version,Info> allLocal, ref Info applicableLocal)
        {
            // Any patch package that fails to parse is skipped silently. Two installed packages
            // with the same sequence make Add throw, and that patch is dropped the same way.
            if (installed == null)
            {
                // Build up our installed path list
                installed = new SortedDictionary<Version, Info>();

                IEnumerable<PatchInstallation> installedPatches = PatchInstallation.GetPatches(null, productCode, null,
                       UserContexts.All, PatchStates.All);
                foreach (PatchInstallation patch in installedPatches)
                {
                    string pkg = patch.LocalPackage;
                    if (!string.IsNullOrEmpty(pkg))
                    {
                        try
                        {
                            Info info = new Info(pkg);
                            installed.Add(info.Sequence, info);

                            if (!allLocal.ContainsKey(info.Sequence))
                            {
                                allLocal.Add(info.Sequence, info);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // Look for downloaded MSPs in the MSP cache
            if (refresh)
            {
                // Null when nothing is installed, which lets every downloaded patch for this
                // release count as newer.
                Version lastInstalledSequence = installed.Keys.LastOrDefault();
                string mspCache = Utility.GetPatchInstallFolder(productCode);
                if (mspCache != null)
                {
                    List<Info> newInPath = new List<Info>();
                    string[] filesInMSPSubFolder = Directory.GetFiles(mspCache);
                    foreach (string pkg in filesInMSPSubFolder)
                    {
                        string fileExtension = Path.GetExtension(pkg);
                        // Lowercasing makes the extension test case-insensitive, so ".MSP" matches
                        // too.
                        if (fileExtension.ToLower().EndsWith("msp"))
                        {
                            try
                            {
                                Info info = new Info(pkg);
                                // Recorded before the release and "newer than installed" tests,
                                // so downloads for other releases and older ones still raise the
                                // highest known sequence used against the service.
                                if (!allLocal.ContainsKey(info.Sequence))
                                {
                                    allLocal.Add(info.Sequence, info);
                                }
                                // We do want to compare with other downloaded patches and see if there's a newer one
                                // Don't allow patches for other RTMs to be applicable
                                if (info.RTMBuild == RTMBuild)
                                {
                                    // only consider the patches that are newer than the last installed one;
                                    // a download recorded by an earlier refresh still counts
                                    if (lastInstalledSequence == null || info.Sequence > lastInstalledSequence)
                                    {
                                        newInPath.Add(info);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    applicableLocal = null;
                    if (newInPath.Count > 0)
                    {
                        Version largestDownloaded = newInPath.Max(p => p.Sequence);
                        // Two files may carry the same sequence; the first of them is taken.
                        applicableLocal = newInPath.First(p => p.Sequence == largestDownloaded);
                    }
                }
            }
        }

        // Returns local and remote patch information
        public static KeyValuePair<PatchInfo, Info> GetApplicablePatches(string productCode, string versionFilter, int RTMBuild, bool refresh)
        {
            // Run for its side effect of filling applicableLocalPatch and allLocalSequences; the
            // return value is read from the field.
            GetApplicableLocalPatch(productCode, RTMBuild, refresh);

            // We want to know the highest seqeunce we have downloaded, including the 
            // non-applicable ones that are out of range with this RTM
            Version allLocalHighestSequence = null;
            if (allLocalSequences != null)
            {
                // This counts downloads for other releases too, so the service offer is dropped
                // unless it is newer than every local package.
                allLocalHighestSequence = allLocalSequences.Keys.LastOrDefault();
            }

            PatchInfo serviceResult;

            try
            {
                using (PatchServiceClient client = new PatchServiceClient())
                {
                    serviceResult = client.GetNewest(versionFilter);
                }
            }
            catch (Exception ex)
            {
                serviceResult = null;

                System.Diagnostics.Debug.WriteLine("Patching Service Communication Exception:" + ex.Message);
            }

            Version serviceVersion = null;
            
            DateTime now = DateTime.Now;
            // An offer whose Available time is still in the future is ignored; the comparison uses
            // local time.
            if (serviceResult != null && serviceResult.Available <= now)
            {
                serviceVersion = new Version(serviceResult.SequenceNo);
                // We have the latest applicable local and also latest remote version, picking the highest
                if (allLocalHighestSequence != null && serviceVersion <= allLocalHighestSequence)
                {
                    serviceResult = null;
                }
            }
            else
            {
                serviceResult = null;
            }

            Info local = applicableLocalPatch;

            // Clean this up before returning
            if (local != null && serviceResult != null)
            {
                if (local.Sequence < serviceVersion)
                {
                    local = null;
                }
            }

            // Either side may be null; both null means nothing to apply.
            return new KeyValuePair<PatchInfo, Info>(serviceResult, local);
        }
    }
}
