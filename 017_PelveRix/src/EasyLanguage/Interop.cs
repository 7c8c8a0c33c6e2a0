/*
 * Loads the native EasyLanguage libraries through LoadLibrary, exposes chosen exports as managed
 * delegates, and creates the ELServicesClass COM object. The two static version readers are
 * self-contained: each loads the library under the install directory, calls one export and frees
 * the library again. The instance path keeps state and needs its calls in order: Init switches the
 * current directory and keeps the library handle in pDll, GetDelegate and StrategyAdopterMode
 * resolve exports from that handle, Uninit runs the COM exit export, and Free restores the
 * directory and releases the handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using ELISOLATEDSERVICESLib;

namespace PelveRix.EasyLanguage
{
    /// <summary>
    /// EL to C# Interop services
    /// </summary>
    public class Interop
    {
        /// <summary>
        /// Each delegate's calling convention has to match the export it wraps: the two version
        /// readers use Cdecl, while the library lifecycle and mode exports use StdCall.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate UInt32 GetELVersionDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void GetELVersionExDelegate(System.Text.StringBuilder elVersionEx, int size);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate void SetStrategyAdopterMode(int Value);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate int OR_Lib_Init();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate int OR_Lib_COMInit();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate int OR_Lib_COMExit();

        /// <summary>
        /// Handle set by Init and read by GetDelegate and Free; Free sets it back to zero, so a
        /// second Free skips the release.
        /// </summary>
        IntPtr pDll = IntPtr.Zero;
        /// <summary>
        /// Captured when the instance is constructed, so SwitchPath(true) restores the directory
        /// that was current then, not the one current when Init ran.
        /// </summary>
        string currentDirOriginal = Environment.CurrentDirectory;

        /// <summary>
        /// Creates the EL ELIS
        /// </summary>
        /// <returns>The ELIS</returns>
        public static Object CreateELIS()
        {
            return new ELServicesClass();
        }

        /// <summary>
        /// Get the Easy Language Version
        /// </summary>
        /// <returns>The Easy Language Version</returns>
        public static UInt32 GetELVersion()
        {
            UInt32 elVersion = 0;
            GetELVersionDelegate getELVersionFunc = null;
            IntPtr hDll = IntPtr.Zero;

            // make reference to the dll library
            String dllpath = Path.Combine(GeneralUtils.GetInstallDirectory(), "Program");
            dllpath = Path.Combine(dllpath, "orshr20.dll");
            hDll = NativeMethods.LoadLibrary(dllpath);

            // If the export is not found the delegate is null and the method returns 0 instead of
            // throwing.
            getELVersionFunc = (GetELVersionDelegate)NativeMethods.GetFunctionDelegate(hDll, "_TSGetELVersion@0", typeof(GetELVersionDelegate));

            if (getELVersionFunc != null)
            {
                elVersion = getELVersionFunc();
            }

            // The library is freed whether or not the export was found, and the version is already
            // held in a local by then.
            NativeMethods.FreeLibrary(hDll);

            return elVersion;
        }

        /// <summary>
        /// Get the Extended Easy Language Version
        /// </summary>
        /// <returns>The Extended Easy Language Version</returns>
        public static String GetELVersionEx()
        {
            // The export is given this capacity so it writes at most 256 characters into the
            // preallocated builder; if the export is missing the builder stays empty and an empty
            // string is returned.
            int size = 256;
            StringBuilder elVersionEx = new StringBuilder(size);
            GetELVersionExDelegate getELVersionExFunc = null;
            IntPtr hDll = IntPtr.Zero;

            // make reference to the dll library
            String dllpath = Path.Combine(GeneralUtils.GetInstallDirectory(), "Program");
            dllpath = Path.Combine(dllpath, "orshr20.dll");
            hDll = NativeMethods.LoadLibrary(dllpath);
            getELVersionExFunc = (GetELVersionExDelegate)NativeMethods.GetFunctionDelegate(hDll, "_TSGetELVersionEx@8", typeof(GetELVersionExDelegate));

            if (getELVersionExFunc != null)
            {
                getELVersionExFunc(elVersionEx, size);
            }

            NativeMethods.FreeLibrary(hDll);

            return elVersionEx.ToString();
        }

        /// <summary>
        /// Perform any initialization before using EL dlls
        /// </summary>
        public virtual void Init()
        {
            // The directory switch comes before LoadLibrary so that the load can be resolved from
            // the EasyLanguage library path; Free undoes it.
            SwitchPath(false);
            pDll = NativeMethods.LoadLibrary(Utils.GetEasyLanguageLibraryName());
            OR_Lib_COMInit OR_Lib_COMInit = GetDelegate<OR_Lib_COMInit>("_OR_Lib_COMInit@0");
            OR_Lib_Init OR_Lib_Init = GetDelegate<OR_Lib_Init>("_OR_Lib_Init@0");
            // COM initialization runs before the library initialization, and Uninit later calls
            // the matching COM exit; neither return code is checked.
            OR_Lib_COMInit();
            OR_Lib_Init();
        }

        /// <summary>
        /// Perform any cleanup necessary after using EL dlls
        /// </summary>
        public virtual void Uninit()
        {
            OR_Lib_COMExit OR_Lib_COMExit = GetDelegate<OR_Lib_COMExit>("_OR_Lib_COMExit@0");
            OR_Lib_COMExit();
        }

        /// <summary>
        /// Perform cleanup after using EL DLL
        /// </summary>
        public virtual void Free()
        {
            // The directory is restored even when no library is loaded, so Free also undoes a
            // SwitchPath(false) whose load failed.
            SwitchPath(true);
            if (pDll != IntPtr.Zero)
            {
                NativeMethods.FreeLibraryDotNet(pDll);
                pDll = IntPtr.Zero;
            }
        }

        public void StrategyAdopterMode(bool set)
        {
            // Resolved from pDll, so Init must have run; the bool is sent to the export as 1 or 0.
            SetStrategyAdopterMode SetStrategyAdopterMode = GetDelegate<SetStrategyAdopterMode>("_SetStrategyAdopterMode@4");
            if (set)
                SetStrategyAdopterMode(1);
            else
                SetStrategyAdopterMode(0);
        }

        /// <summary>
        /// Sets the path for EL Dlls
        /// </summary>
        public void SwitchPath(bool restore)
        {
            if (restore)
            {
                Environment.CurrentDirectory = currentDirOriginal;
            }
            else
            {
                Environment.CurrentDirectory = Utils.GetEasyLanguageLibraryPath();
            }
        }

        /// <summary>
        /// Convenience method for loading EL stuff
        /// </summary>
        public ELDelegateType GetDelegate<ELDelegateType>(string name) where ELDelegateType : class
        {
            // Looks the export up in pDll, so it only works between Init and Free; a null lookup
            // result casts to null and fails only when the delegate is invoked.
            object t = NativeMethods.GetFunctionDelegate(pDll, name, typeof(ELDelegateType));
            return (ELDelegateType)t;
        }
    }
}
