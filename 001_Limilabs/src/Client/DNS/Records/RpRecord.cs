/*
 * Reads RP data as two domain names, the mailbox name into RpName and the TXT lookup name into
 * TextLocation, either of which may be compressed.
 */
using System.IO;
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    class RpRecord : DnsRecordBase
    {
        public string RpName { get; private set; }

        public string TextLocation { get; private set; }

        internal RpRecord(DnsRecordHeader header)
            : base(header)
        {
        }

        public override void Parse(Stream stream)
        {
            RpName = new NameReader().ReadName(stream);
            TextLocation = new NameReader().ReadName(stream);
        }
    }
}
