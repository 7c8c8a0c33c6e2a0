namespace QuanoNia.COM
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// One component of a version; keep member order and Guid stable.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("313AA1C8-8552-4B1C-85ED-A0EEE7091B0D")]
    public interface IComponent
    {
        int Type { get; }
        string Name { get; }
    }
}
