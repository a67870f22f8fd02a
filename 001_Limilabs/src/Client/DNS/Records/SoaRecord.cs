/*
 * Decodes the data section of a DNS start-of-authority record from a stream positioned just after
 * the record header. Parse reads two domain names and then five 32-bit integers in network byte
 * order, in the order they sit on the wire, so each read must follow the one before it.
 */
using System.IO;
using Limilabs.Client.DNS.Factory;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Client.DNS.Records
{
    internal class SoaRecord : DnsRecordBase
    {
        public string PrimaryNameServer { get; private set; }
        public string ResponsiblePerson { get; private set; }
        public uint Serial { get; private set; }
        public uint RefreshInterval { get; private set; }
        public uint RetryInterval { get; private set; }
        public uint ExpirationLimit { get; private set; }
        public int MinimumTimeToLive { get; private set; }

        internal SoaRecord(DnsRecordHeader header) : base(header) {}

        public override void Parse(Stream stream)
        {
            PrimaryNameServer = new NameReader().ReadName(stream);
            ResponsiblePerson = new NameReader().ReadName(stream);

            // The integer fields follow the two names directly, so they can only be read once both
            // names have been consumed.
            NetworkBinaryReader reader = new NetworkBinaryReader(stream);
            Serial = reader.ReadUInt32();
            RefreshInterval = reader.ReadUInt32();
            RetryInterval = reader.ReadUInt32();
            ExpirationLimit = reader.ReadUInt32();

            MinimumTimeToLive = reader.ReadInt32();
        }
    }
}
