namespace QuanoNia.COM
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Indexed collection handed to COM clients (items, versions, components); keep member order
    /// and Guid stable.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("F9446AB8-F68E-491A-A919-BF6FFFACA8CA")]
    public interface IVector
    {
        Int32 Count { get; }
        object GetAt(Int32 index);
    }
}
