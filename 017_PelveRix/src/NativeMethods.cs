using System;
using System.Runtime.InteropServices;

namespace PelveRix
{
    internal static class NativeMethods
    {
        /// Return Type: HINSTANCE->HINSTANCE__*
        [DllImportAttribute("kernel32.dll", EntryPoint="LoadLibrary")]
        public static extern System.IntPtr LoadLibrary([InAttribute()] [MarshalAsAttribute(UnmanagedType.LPStr)] string dllToLoad);

        /// Return Type: FARPROC->int (*)()
        ///hModule: HINSTANCE->HINSTANCE__*
        [DllImportAttribute("kernel32.dll", EntryPoint="GetProcAddress")]
        public static extern System.IntPtr GetProcAddress([InAttribute()] System.IntPtr hModule, [InAttribute()] [MarshalAsAttribute(UnmanagedType.LPStr)] string procedureName);

        [DllImportAttribute("kernel32.dll", EntryPoint="GetProcAddress")]
        public static extern System.IntPtr GetProcAddressInt([InAttribute()] System.IntPtr hModule, [InAttribute()] int procedureName);

        /// Return Type: BOOL->int
        ///hModule: HINSTANCE->HINSTANCE__*
        [DllImportAttribute("kernel32.dll", EntryPoint="FreeLibrary")]
        [return: MarshalAsAttribute(UnmanagedType.Bool)]
        public static extern bool FreeLibrary([InAttribute()] System.IntPtr hModule);

        /// <summary>
        /// FreeLibrary is called until it fails, dropping every reference count on the module,
        /// including loads made elsewhere in the process.
        /// </summary>
        public static void FreeLibraryDotNet(System.IntPtr hModule)
        {
            while (FreeLibrary(hModule)) ;
        }

        public static Delegate GetFunctionDelegate(IntPtr pDll, string name, Type type)
        {
                IntPtr lpfnGetProcessID = GetProcAddress(pDll, name);
                if (lpfnGetProcessID == IntPtr.Zero)
                    lpfnGetProcessID = GetProcAddressInt(pDll, Convert.ToInt32(name));

                // A null pointer from both lookups makes GetDelegateForFunctionPointer throw.
                return (Delegate)Marshal.GetDelegateForFunctionPointer(
                                        lpfnGetProcessID, type);

        }
    }
}
