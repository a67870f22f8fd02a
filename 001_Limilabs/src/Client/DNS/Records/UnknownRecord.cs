/*
 * Consumes the body of a record whose type has no dedicated parser.
 */
using System.IO;
using Limilabs.Client.DNS.Factory;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Client.DNS.Records
{
    internal class UnknownRecord : DnsRecordBase
    {
        public UnknownRecord(DnsRecordHeader header) : base(header) {}

        public override void Parse(Stream stream)
        {
            // The bytes are read and discarded so the stream ends up past this record; without the
            // read the next record would be parsed from the wrong offset.
            int length = Header.DataLength;
            new NetworkBinaryReader(stream).ReadBytes(length);
        }
    }
}
