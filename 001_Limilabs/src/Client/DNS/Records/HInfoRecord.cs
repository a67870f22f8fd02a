/*
 * Reads HINFO data as two character-strings, CPU type then operating system, each a length byte
 * followed by up to 255 ASCII bytes.
 */
using System.IO;
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    class HInfoRecord : DnsRecordBase
    {
        public string CpuType { get; private set; }

        public string OperatingSys { get; private set; }

        internal HInfoRecord(DnsRecordHeader header)
            : base(header)
        {
        }

        public override void Parse(Stream stream)
        {
            CpuType = new DnsTextReader().ReadText(stream);
            OperatingSys = new DnsTextReader().ReadText(stream);
        }
    }
}
