/*
 * Reads ATMA record data: one format byte, then the address as ASCII filling the rest of the data.
 * A Header.DataLength of 21 gives a 20-character Address.
 */
using System.IO;
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    class AtmaRecord : DnsRecordBase
    {
        public string Address { get; private set; }

        public ATMFormat Format { get; private set; }

        internal AtmaRecord(DnsRecordHeader header)
            : base(header)
        {
        }

        public override void Parse(Stream stream)
        {
            NetworkBinaryReader reader = new NetworkBinaryReader(stream);

            Format = (ATMFormat)reader.ReadByte();
            int size = Header.DataLength - 1;
            Address = reader.ReadText(size, CommonEncodings.ASCII);
        }
    }
}
