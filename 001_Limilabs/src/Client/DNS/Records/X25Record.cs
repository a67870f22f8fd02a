/*
 * Reads the record body as a single DNS character string and stores it in X25Address.
 */
using System.IO;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    internal class X25Record : DnsRecordBase
    {
        public string X25Address { get; private set; }

        internal X25Record(DnsRecordHeader header) : base(header) {}

        public override void Parse(Stream stream)
        {
            X25Address = new DnsTextReader().ReadText(stream);
        }
    }
}
