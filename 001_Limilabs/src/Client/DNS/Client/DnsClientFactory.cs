/*
 * Maps a socket protocol to a DNS transport: TCP gives DnsTcpClient, UDP gives DnsUdpClient, and
 * any other ProtocolType throws InvalidOperationException naming it. The returned client still
 * needs Connect before Resolve.
 */
using System;
using System.Net.Sockets;

namespace Limilabs.Client.DNS.Client
{
    static class DnsClientFactory
    {
        public static DnsClient GetClientForProtocol(ProtocolType protocol)
        {
            switch (protocol)
            {
                case ProtocolType.Tcp:
                    return GetTCPClient();
                case ProtocolType.Udp:
                    return GetUDPClient();
                default:
                    throw new InvalidOperationException("Invalid Protocol: " + protocol);
            }
        }

        public static DnsClient GetUDPClient()
        {
            return new DnsUdpClient();
        }

        public static DnsClient GetTCPClient()
        {
            return new DnsTcpClient();
        }

    }
}
