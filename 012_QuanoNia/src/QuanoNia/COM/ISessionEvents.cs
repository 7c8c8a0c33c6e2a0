namespace QuanoNia.COM
{
    using System.Runtime.InteropServices;
    using QuanoNia.Client;

    /// <summary>
    /// Event sinks are called through IDispatch by DispId, so DispIds must stay unique and
    /// unchanged.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("348B9750-082F-4faa-BC72-0ADCAA1D2F2B")]
    public interface ISessionEvents
    {
        [DispId(1)]
        void ItemRemoved(Item item);
        [DispId(2)]
        void ItemAdded(Item item);
        [DispId(3)]
        void ItemUpdated(Item item);
        [DispId(100)]
        void ItemVersionRemoved(Item item, Version version);
        /// <summary>
        /// 0x65 and 0x66 are 101 and 102, continuing the version-event range that starts at 100.
        /// </summary>
        [DispId(0x65)]
        void ItemVersionAdded(Item item, Version version);
        [DispId(0x66)]
        void ItemVersionUpdated(Item item, Version version);
    }
}
