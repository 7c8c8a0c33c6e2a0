namespace ELISOLATEDSERVICESLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    /// <summary>
    /// The coclass interface: it carries the default interface's IID, and new on it creates
    /// ELServicesClass.
    /// </summary>
    [ComImport, Guid("5F66904B-7CDF-4687-9225-834680F025B1"), CoClass(typeof(ELServicesClass))]
    public interface ELServices : IELServices, _IELServicesEvents_Event
    {
    }

    /// <summary>
    /// The outgoing (source) interface. Its IID is the one the event provider keeps as bytes; no
    /// caller handles any of its events.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _IELServicesEvents
    {
    }

    /// <summary>
    /// The .NET event side of the source interface; subscriptions go through the event provider.
    /// </summary>
    [ComEventInterface(typeof(_IELServicesEvents), typeof(_IELServicesEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IELServicesEvents_Event
    {
    }

    internal sealed partial class _IELServicesEvents_EventProvider
    {
        /// <summary>
        /// Unadvises every sink still attached and releases the connection point.
        /// </summary>
        ~_IELServicesEvents_EventProvider()
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint != null)
                {
                    foreach (_IELServicesEvents_SinkHelper sink in this.m_aEventSinkHelpers)
                    {
                        this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                    }
                    this.m_aEventSinkHelpers.Clear();
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
