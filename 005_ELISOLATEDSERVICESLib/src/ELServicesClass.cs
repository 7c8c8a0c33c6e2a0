/*
 * Wraps a COM object as a .NET class: creating an ELServicesClass creates the COM object, and each
 * extern method is forwarded by the runtime to it. The methods are bodiless InternalCall
 * declarations, so the class holds no state or logic. It implements IELServices, ELServices and
 * the _IELServicesEvents event interface, so callers can reach the same object through any of
 * them.
 */
namespace ELISOLATEDSERVICESLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid is the CLSID that "new" uses to create the COM object. ClassInterfaceType.None
    /// exposes no class interface of its own. The ComSourceInterfaces string is a null-separated
    /// list naming the event source interface.
    /// </summary>
    [ComImport, Guid("44D304D4-55F4-455C-B159-FB88DD525B47"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), ComSourceInterfaces("ELISOLATEDSERVICESLib._IELServicesEvents\0\0")]
    public class ELServicesClass : IELServices, ELServices, _IELServicesEvents_Event
    {
        /// <summary>
        /// The DispIds here must match the ones on IELServices, since late-bound calls are routed
        /// by them; the results text comes back as a BSTR out value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        public virtual extern bool ImportSourceCode([MarshalAs(UnmanagedType.BStr)] string filePath, [MarshalAs(UnmanagedType.BStr)] string toPath, [MarshalAs(UnmanagedType.BStr)] string documentElement, [MarshalAs(UnmanagedType.BStr)] string itemElement, [MarshalAs(UnmanagedType.BStr)] out string results);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool ImportBinaries([MarshalAs(UnmanagedType.BStr)] string filePath, [MarshalAs(UnmanagedType.BStr)] string toPath, [MarshalAs(UnmanagedType.BStr)] string documentElement, [MarshalAs(UnmanagedType.BStr)] string itemElement, [MarshalAs(UnmanagedType.BStr)] out string results);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ImportBinaryProcessDone();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void VerifyAll([MarshalAs(UnmanagedType.BStr)] string buildNumber);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void DeleteAnalysisTechnique(int WHType, int ProgId);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int SynchronizeStrategyNetwork([MarshalAs(UnmanagedType.BStr)] string items, [MarshalAs(UnmanagedType.BStr)] out string missingItems, [MarshalAs(UnmanagedType.BStr)] string xpathList, [MarshalAs(UnmanagedType.BStr)] string WHType, [MarshalAs(UnmanagedType.BStr)] string itemName);
        /// <summary>
        /// The getter and setter share DispId 3 because they are the two accessors of one COM
        /// property indexed by the WHType and ProgId pair.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_ExtendedProperties(int WHType, int ProgId);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_ExtendedProperties(int WHType, int ProgId, [MarshalAs(UnmanagedType.BStr)] string pVal);
    }
}
