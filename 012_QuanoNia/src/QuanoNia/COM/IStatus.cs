namespace QuanoNia.COM
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A reason status as ISession.LookupStatus returns it; keep member order and Guid stable.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("F6F363D7-5404-4CBE-B20D-F744661BAFB5")]
    public interface IStatus
    {
        string Label { get; }
        string Content { get; }
        Int32 ID { get; }
        Int32 DisplayTime { get; }
    }
}
