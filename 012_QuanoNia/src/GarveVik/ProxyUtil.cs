/*
 * Builds the named-pipe WCF binding and endpoint addresses that the pipe clients in this program
 * use each time they build or rebuild a proxy.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel;
namespace GarveVik
{
    using System.ServiceModel;

    public class ProxyUtil
    {
        /// <summary>
        /// The 20-minute limit is used for both the send and the receive timeout of the binding.
        /// </summary>
        static TimeSpan defaultTimeout = new TimeSpan(0, 20, 0);

        public static NetNamedPipeBinding getBinding()
        {
            // Each call returns a new binding, so one caller cannot change the settings another
            // caller gets.
            NetNamedPipeBinding netBinding = new NetNamedPipeBinding();
            
            netBinding.Name = "internalNamedPipeBinding";
            // 5242880000 bytes is 5000 MiB, which is more than an int can hold, so this property
            // takes a long.
            netBinding.MaxBufferPoolSize = 5242880000;
            // 655360000 bytes is 625 MiB (655360000 / 1048576). For buffered transfer, WCF
            // requires MaxBufferSize to equal MaxReceivedMessageSize, so change the two together.
            netBinding.MaxBufferSize = 655360000;
            netBinding.MaxConnections = 1000;
            netBinding.ReceiveTimeout = ProxyUtil.defaultTimeout;
            netBinding.SendTimeout = ProxyUtil.defaultTimeout;
            netBinding.MaxReceivedMessageSize = 655360000;
            netBinding.MaxConnections = 20000;
            netBinding.Security.Mode = NetNamedPipeSecurityMode.None;
            netBinding.Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.None;
            netBinding.ReaderQuotas.MaxArrayLength = 655360000;
            netBinding.ReaderQuotas.MaxBytesPerRead = 655360000;

            return netBinding;
        }
        /// <summary>
        /// The string is wrapped as it is; an invalid URI makes the EndpointAddress constructor
        /// throw.
        /// </summary>
        public static EndpointAddress getEndPointAddress(string address)
        {
            return new EndpointAddress(address);
        }

    }
}
