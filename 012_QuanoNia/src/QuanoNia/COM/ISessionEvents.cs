/*
 * Defines the IDispatch event interface that carries session item changes to COM sinks: items
 * added, updated or removed, and versions of an item added, updated or removed.
 */
namespace QuanoNia.COM
{
    using System.Runtime.InteropServices;
    using QuanoNia.Client;

    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("348B9750-082F-4faa-BC72-0ADCAA1D2F2B")]
    public interface ISessionEvents
    {
        [DispId((int)ESessionEventsDISPID.ItemRemoved)]
        void ItemRemoved(Item item);
        [DispId((int)ESessionEventsDISPID.ItemAdded)]
        void ItemAdded(Item item);
        [DispId((int)ESessionEventsDISPID.ItemUpdated)]
        void ItemUpdated(Item item);
        /// <summary>
        /// Each version event passes the owning item together with the affected version, so a sink
        /// can tell which item the version belongs to without looking it up.
        /// </summary>
        [DispId((int)ESessionEventsDISPID.ItemVersionRemoved)]
        void ItemVersionRemoved(Item item, Version version);
        /// <summary>
        /// 101 and 102, continuing the version-event range that starts at 100.
        /// </summary>
        [DispId((int)ESessionEventsDISPID.ItemVersionAdded)]
        void ItemVersionAdded(Item item, Version version);
        [DispId((int)ESessionEventsDISPID.ItemVersionUpdated)]
        void ItemVersionUpdated(Item item, Version version);
    }
}
