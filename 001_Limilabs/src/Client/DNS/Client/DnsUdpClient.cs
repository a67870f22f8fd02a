/*
 * Sends DNS queries as UDP datagrams to the one server fixed by Connect, then reads datagrams
 * until one carries the query's transaction ID. Connect must come before Resolve, and Close does
 * nothing if no socket was created.
 */
using System.Net;
using System.Net.Sockets;
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;
using Limilabs.Client.DNS.Query;

namespace Limilabs.Client.DNS.Client
{
    class DnsUdpClient : DnsClient
    {
        UdpClient _client;

        public override DnsQueryResponse Resolve(DnsQueryRequest query)
        {
            var request = query.BuildDnsRequest();

            _client.Send(request, request.Length);

            // A reply whose transaction ID is not the query's is not an answer to it; wait for the next one.
            DnsQueryResponse response;
            do
            {
                // Each Receive waits at most ReceiveTimeout, so a run of unmatched replies still
                // ends in an exception once nothing arrives in time; the endpoint is overwritten
                // with the sender's address.
                var remote = new IPEndPoint(IPAddress.Any, 0);
                var data = _client.Receive(ref remote);
                response = CreateResponse(data);
            } while (response.TransactionID != query.TransactionID);

            return response;
        }

        public override void Connect(string server, int port)
        {
            _client = new UdpClient();
            _client.Client.SendTimeout = (int)SendTimeout.TotalMilliseconds;
            _client.Client.ReceiveTimeout = (int)ReceiveTimeout.TotalMilliseconds;
            _client.Connect(server, port);
        }

        public override void Close()
        {
            if (_client != null)
                _client.Close();
        }
    }
}
