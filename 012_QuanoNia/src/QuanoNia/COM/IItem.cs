namespace QuanoNia.COM
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// A subscribed item; keep member order and Guid stable.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("D0E2891A-6D62-4A77-933F-1558CA4DDD8A")]
    public interface IItem
    {
        string Status { get; }
        string Name { get; }
    }
}
