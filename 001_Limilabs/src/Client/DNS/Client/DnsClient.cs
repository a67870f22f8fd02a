/*
 * Base for DNS transports: a caller connects, then passes a request to Resolve, and the subclass
 * sends it and turns the raw reply bytes into a DnsQueryResponse through CreateResponse. Dispose
 * only calls Close.
 */
using System;
using System.Net.Sockets;
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;
using Limilabs.Client.DNS.Query;

namespace Limilabs.Client.DNS.Client
{
    abstract class DnsClient : IDisposable
    {
        public TimeSpan SendTimeout { get; set; }

        public TimeSpan ReceiveTimeout { get; set; }

        /// <summary>
        /// Both timeouts default to 20 seconds, and subclasses copy them onto their sockets inside
        /// Connect, so changes must be made before connecting.
        /// </summary>
        protected DnsClient()
        {
            SendTimeout = TimeSpan.FromSeconds(20);
            ReceiveTimeout = TimeSpan.FromSeconds(20);
        }

        public abstract DnsQueryResponse Resolve(DnsQueryRequest query);

        /// <summary>
        /// Get Dns Server from the OS and connect using default port
        /// </summary>
        public void Connect()
        {
            string server = new DNSServerAddressResolver().GetDnsServer();
            Connect(server, 53);
        }

        public abstract void Connect(string server, int port);

        public abstract void Close();


        protected DnsQueryResponse CreateResponse(byte[] buffer)
        {
            // A null buffer means no reply bytes were obtained, and it is reported as an exception
            // instead of being parsed.
            if(buffer == null)
                throw new Exception("Failed to retrieve data from the remote DNS server.");

            var response = new DnsQueryResponse();
            response.Read(buffer);

            return response;
        }

        public void Dispose()
        {
            Close();
        }

    }
}
