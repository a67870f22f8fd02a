/*
 * Decodes a DNS service-location record body: three 16-bit values in network byte order, then a
 * target host name. Every field is read straight from the same stream, so the reads must stay in
 * wire order or every later field is misaligned.
 */
using System.IO;
using Limilabs.Client.DNS.Factory;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Client.DNS.Records
{
    internal class SrvRecord : DnsRecordBase
    {
        public ushort Priority { get; private set;}
        public ushort Weight { get; private set;}
        public ushort Port { get; private set;}
        public string HostName { get; private set;}

        internal SrvRecord(DnsRecordHeader header) : base(header) {}

        public override void Parse(Stream stream)
        {
            Priority = new NetworkBinaryReader(stream).ReadUInt16();
            Weight = new NetworkBinaryReader(stream).ReadUInt16();
            Port = new NetworkBinaryReader(stream).ReadUInt16();
            HostName = new NameReader().ReadName(stream);
        }
    }
}
