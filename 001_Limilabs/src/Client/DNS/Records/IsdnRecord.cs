/*
 * Reads ISDN data as two consecutive character-strings, the address then the subaddress, each a
 * length byte and that many ASCII bytes.
 */
using System.IO;
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    class IsdnRecord : DnsRecordBase
    {
        public string Address { get; private set; }

        public string SubAddress { get; private set; }

        internal IsdnRecord(DnsRecordHeader header)
            : base(header)
        {
        }

        public override void Parse(Stream stream)
        {
            Address = new DnsTextReader().ReadText(stream);
            SubAddress = new DnsTextReader().ReadText(stream);
        }

    }
}
