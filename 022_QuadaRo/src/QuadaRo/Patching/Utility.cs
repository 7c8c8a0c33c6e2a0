using System;
using System.Configuration;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace QuadaRo.Patching
{
    public static class Utility
    {
        /// <summary>
        /// The installed product that patches apply to, named by the host's configuration
        /// (appSettings "ProductCode").
        /// </summary>
        public static string ProductCode
        {
            get { return ConfigurationManager.AppSettings["ProductCode"]; }
        }

        /// <summary>
        /// The installed product's version: the filter asked of the patch service, and its Build is
        /// the RTM build that a patch must target.
        /// </summary>
        public static Version GetProductVersion(string productCode)
        {
            return new ProductInstallation(productCode).ProductVersion;
        }

        /// <summary>
        /// The folder the product's patches are downloaded into (common application data,
        /// QuadaRo\Patches\{product code}); null when there is none.
        /// </summary>
        public static string GetPatchInstallFolder(string productCode)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QuadaRo", "Patches", productCode);
            return Directory.Exists(folder) ? folder : null;
        }
    }
}
