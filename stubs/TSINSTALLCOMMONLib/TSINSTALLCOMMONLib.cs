// Stand-in for TSINSTALLCOMMONLib, the platform installer's COM library that PelveRix.GeneralUtils
// calls to make a side-by-side configuration active. The installer is not here, so every request
// answers that it is unavailable.
namespace TSINSTALLCOMMONLib
{
    /// <summary>
    /// The results in the order of PelveRix.GeneralUtils.InstallResult, which casts them by value.
    /// </summary>
    public enum ETSInstallResult
    {
        TSINSTALLRESULT_SUCCESS,
        TSINSTALLRESULT_WASACTIVE,
        TSINSTALLRESULT_ACTIVATED,
        TSINSTALLRESULT_USERCANCELLED,
        TSINSTALLRESULT_FAILED,
        TSINSTALLRESULT_OTHERCONFIGRUNNING,
        TSINSTALLRESULT_UNAVAILABLE
    }

    public class SideBySideInstaller
    {
        public ETSInstallResult EnsureConfigurationIsActive(string configuration, bool install)
        {
            return ETSInstallResult.TSINSTALLRESULT_UNAVAILABLE;
        }
    }
}
