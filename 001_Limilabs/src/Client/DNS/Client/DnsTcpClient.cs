/*
 * Sends DNS queries over a TCP connection, where each message is preceded by its two-byte length.
 * Connect must run before Resolve, since Resolve writes to and reads from the stream that Connect
 * opens.
 */
using System.Net.Sockets;
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;
using Limilabs.Client.DNS.Query;

namespace Limilabs.Client.DNS.Client
{
    class DnsTcpClient : DnsClient
    {
        TcpClient _client;

        NetworkStream _stream;

        public override DnsQueryResponse Resolve(DnsQueryRequest query)
        {
            var request = query.BuildDnsRequest();

            var writer = new NetworkBinaryWriter(_stream);
            writer.WriteInt16((short) request.Length);
            writer.WriteBytes(request);

            var reader = new NetworkBinaryReader(_stream);

            // The reply is framed the same way: a two-byte length, then exactly that many bytes of
            // message, which CreateResponse parses.
            var responseLength = reader.ReadUInt16();
            var responseData = reader.ReadBytes(responseLength);

            return CreateResponse(responseData);
        }

        public override void Connect(string server, int port)
        {
            _client = new TcpClient();
            _client.SendTimeout = (int)SendTimeout.TotalMilliseconds;
            _client.ReceiveTimeout = (int)ReceiveTimeout.TotalMilliseconds;
            _client.Connect(server, port);
            _stream = _client.GetStream();
        }

        public override void Close()
        {
            // Each field is checked for null, so Close can run even when Connect was never called
            // or failed partway.
            if (_stream != null)
                _stream.Close();

            if (_client != null)
                _client.Close();
        }
    }
}
