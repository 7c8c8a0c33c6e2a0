/*
 * Connects .NET event handlers to the COM object's event source. It keeps only a weak handle to
 * the connection point container. Init looks up the connection point for the event interface and
 * starts an empty list for sink helpers.
 */
namespace ELISOLATEDSERVICESLib
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    internal sealed partial class _IELServicesEvents_EventProvider : _IELServicesEvents_Event, IDisposable
    {
        /// <summary>
        /// A weak reference, so the provider does not keep the COM object alive.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            IConnectionPoint ppCP = null;
            // The IID of the event interface, used to ask the container for the matching
            // connection point.
            Guid riid = new Guid(new byte[] { 0xf1, 0x92, 0x6e, 0xfb, 0x25, 0x33, 0x80, 0x4e, 0x9a, 0xbe, 0x1c, 0x3b, 0x94, 0xe5, 0xf9, 0x61 });
            ((IConnectionPointContainer) this.m_wkConnectionPointContainer.Target).FindConnectionPoint(ref riid, out ppCP);
            this.m_ConnectionPoint = ppCP;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// The cast throws InvalidCastException if the container is not an
        /// IConnectionPointContainer.
        /// </summary>
        public _IELServicesEvents_EventProvider(object container)
        {
            this.m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer) container, false);
        }

        public void Dispose()
        {
            // C# cannot call Finalize directly, so reflection runs it now; SuppressFinalize then
            // keeps the garbage collector from running it a second time.
            typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            GC.SuppressFinalize(this);
        }
    }
}
