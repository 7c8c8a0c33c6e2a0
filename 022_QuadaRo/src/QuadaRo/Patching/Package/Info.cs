using System;
using Microsoft.Deployment.WindowsInstaller.Package;

namespace QuadaRo.Patching.Package
{
    /// <summary>
    /// One patch package (.msp): its place in the patch family's sequence (MsiPatchSequence) and
    /// the build of the release it targets. Throws when the package cannot be read.
    /// </summary>
    public class Info
    {
        public Info(string path)
        {
            FilePath = path;
            using (PatchPackage patch = new PatchPackage(path))
            {
                Sequence = new Version((string)patch.ExecuteScalar("SELECT `Sequence` FROM `MsiPatchSequence`"));
                RTMBuild = new Version(patch.GetTransformsInfo(false)[0].TargetProductVersion).Build;
            }
        }

        public string FilePath { get; private set; }

        public Version Sequence { get; private set; }

        public int RTMBuild { get; private set; }
    }
}
