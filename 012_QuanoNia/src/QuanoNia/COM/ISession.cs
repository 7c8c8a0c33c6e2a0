/*
 * Exposes a session to COM through IUnknown: status text, numeric ID, item collection,
 * initialization flag and status lookup by ID.
 */
namespace QuanoNia.COM
{
    using System;
    using System.Runtime.InteropServices;
    using QuanoNia.Client;

    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("20A716DF-44F9-4e80-8263-E9C2347B289F")]
    public interface ISession
    {
        string Status { get; }
        int ID { get; }
        IStatus LookupStatus(int statusID);
        Items Vector { get; }
        bool IsInitialized { get; }
    }
}
