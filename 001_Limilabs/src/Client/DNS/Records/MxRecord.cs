/*
 * Reads MX data: a signed 16-bit preference, where in DNS lower values are preferred, followed by
 * the exchange host name, which may be compressed.
 */
using System;
using System.IO;
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    class MxRecord : DnsRecordBase
    {
        public Int16 Preference { get; private set; }

        public string MailExchange { get; private set; }

        internal MxRecord(DnsRecordHeader header)
            : base(header)
        {
        }

        public override void Parse(Stream stream)
        {
            var reader = new NetworkBinaryReader(stream);

            Preference = reader.ReadInt16();
            MailExchange = new NameReader().ReadName(stream);
        }
    }
}
