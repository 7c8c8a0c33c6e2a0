/*
 * Declares the COM interface that the service object exposes. Every call crosses into the COM
 * object, and strings cross as BSTRs. The interface has one indexed property whose accessors
 * appear as a separate get method and set method. Because the interface is dual, a client can
 * reach each member through the vtable or through IDispatch by its DispId.
 */
namespace ELISOLATEDSERVICESLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// For a ComImport interface the declaration order sets the vtable slots. The DispIds run 1, 6,
    /// 7, 2, 5, 4, 3, so slot order differs from DispId order, and moving or adding a member here
    /// breaks vtable callers.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("5F66904B-7CDF-4687-9225-834680F025B1")]
    public interface IELServices
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        bool ImportSourceCode([MarshalAs(UnmanagedType.BStr)] string filePath, [MarshalAs(UnmanagedType.BStr)] string toPath, [MarshalAs(UnmanagedType.BStr)] string documentElement, [MarshalAs(UnmanagedType.BStr)] string itemElement, [MarshalAs(UnmanagedType.BStr)] out string results);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        bool ImportBinaries([MarshalAs(UnmanagedType.BStr)] string filePath, [MarshalAs(UnmanagedType.BStr)] string toPath, [MarshalAs(UnmanagedType.BStr)] string documentElement, [MarshalAs(UnmanagedType.BStr)] string itemElement, [MarshalAs(UnmanagedType.BStr)] out string results);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        void ImportBinaryProcessDone();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void VerifyAll([MarshalAs(UnmanagedType.BStr)] string buildNumber);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteAnalysisTechnique(int WHType, int ProgId);
        /// <summary>
        /// Unlike the other methods, this one takes WHType as a string rather than an int; it
        /// returns an int and reports missing items through the out parameter.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        int SynchronizeStrategyNetwork([MarshalAs(UnmanagedType.BStr)] string items, [MarshalAs(UnmanagedType.BStr)] out string missingItems, [MarshalAs(UnmanagedType.BStr)] string xpathList, [MarshalAs(UnmanagedType.BStr)] string WHType, [MarshalAs(UnmanagedType.BStr)] string itemName);
        /// <summary>
        /// The indexed ExtendedProperties property (the item's extended-properties XML), as its
        /// get and put accessors.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ExtendedProperties(int WHType, int ProgId);
        /// <summary>
        /// The put accessor of the property above stores pVal for the same WHType and ProgId key.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        void set_ExtendedProperties(int WHType, int ProgId, [MarshalAs(UnmanagedType.BStr)] string pVal);
    }
}
