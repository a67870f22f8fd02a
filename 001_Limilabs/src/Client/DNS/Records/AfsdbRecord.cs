/*
 * Reads AFSDB record data: a 16-bit subtype into Type, then a host name, compressed or not, into
 * AfsdbName. Port is set to 0 and not read from the stream.
 */
using System;
using System.IO;
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    class AfsdbRecord : DnsRecordBase
    {
        public UInt16 Port { get; private set; }

        public string AfsdbName { get; private set; }

        public Int16 Type { get; private set; }

        internal AfsdbRecord(DnsRecordHeader header)
            : base(header)
        {
        }

        public override void Parse(Stream stream)
        {
            NetworkBinaryReader reader = new NetworkBinaryReader(stream);

            Type = reader.ReadInt16();
            Port = 0;
            AfsdbName = new NameReader().ReadName(stream);
        }
    }
}
