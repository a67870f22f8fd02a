/*
 * Reads MINFO data as two domain names in order, the responsible mailbox then the error mailbox;
 * either may use compression pointers into the message.
 */
using System.IO;
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    class MInfoRecord : DnsRecordBase
    {
        public string ResponsibleMailbox { get; private set; }
        public string ErrorMailbox { get; private set; }

        internal MInfoRecord(DnsRecordHeader header)
            : base(header)
        {
        }

        public override void Parse(Stream stream)
        {
            ResponsibleMailbox = new NameReader().ReadName(stream);
            ErrorMailbox = new NameReader().ReadName(stream);
        }
    }
}
