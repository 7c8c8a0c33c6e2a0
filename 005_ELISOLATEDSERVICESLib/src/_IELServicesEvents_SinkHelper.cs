/*
 * Event sink object that implements the COM event interface; it carries the cookie for its
 * connection.
 */
namespace ELISOLATEDSERVICESLib
{
    [global::System.Runtime.InteropServices.TypeLibType(global::System.Runtime.InteropServices.TypeLibTypeFlags.FHidden), global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IELServicesEvents_SinkHelper : _IELServicesEvents
    {
        /// <summary>
        /// Cookie for the connection, left at 0 until one is made.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Internal, so only this assembly can create sink helpers.
        /// </summary>
        internal _IELServicesEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }
}
