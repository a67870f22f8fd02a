/*
 * Reads RT data: an unsigned 16-bit preference followed by the intermediate host name, which may
 * use compression pointers into the message.
 */
using System;
using System.IO;
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    class RtRecord : DnsRecordBase
    {
        public UInt16 Preference { get; private set; }

        public string IntermediateHost { get; private set; }

        internal RtRecord(DnsRecordHeader header)
            : base(header)
        {
        }

        public override void Parse(Stream stream)
        {

            Preference = new NetworkBinaryReader(stream).ReadUInt16();
            IntermediateHost = new NameReader().ReadName(stream);
        }
    }
}
