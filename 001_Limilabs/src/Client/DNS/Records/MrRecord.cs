/*
 * For an MR record, reads the replacement mailbox name, compressed or not, leaving the stream just
 * past the record data.
 */
using System.IO;
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    class MrRecord : DnsRecordBase
    {
        internal MrRecord(DnsRecordHeader header)
            : base(header)
        {
        }

        public override void Parse(Stream stream)
        {
            new NameReader().ReadName(stream);
        }
    }
}
