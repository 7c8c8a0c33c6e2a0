/*
 * Presents a version to COM as read-only data: its name, status text with numeric status ID, and
 * expiration time.
 */
namespace QuanoNia.COM
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("79651EDF-4070-4cf8-8788-1062CA1D5C4E")]
    public interface IVersion
    {
        string Status { get; }
        int StatusID { get; }
        string Name { get; }
        DateTime Expiration { get; }
    }
}
