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
        /// Drops the one reference count that the matching LoadLibrary took, so loads made
        /// elsewhere in the process keep the module.
        /// </summary>
        public static void FreeLibraryDotNet(System.IntPtr hModule)
        {
            FreeLibrary(hModule);
        }

        public static Delegate GetFunctionDelegate(IntPtr pDll, string name, Type type)
        {
                IntPtr procAddress = GetProcAddress(pDll, name);
                int ordinal;
                if (procAddress == IntPtr.Zero && Int32.TryParse(name, out ordinal))
                    procAddress = GetProcAddressInt(pDll, ordinal);

                // A missing export gives null, which the callers check for.
                if (procAddress == IntPtr.Zero)
                    return null;
                return Marshal.GetDelegateForFunctionPointer(
                                        procAddress, type);

        }
    }
}
