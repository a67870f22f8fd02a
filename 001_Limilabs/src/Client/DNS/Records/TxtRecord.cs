/*
 * Fills Text from the record body, passing the header's data length so the text reader knows how
 * many bytes belong to this record.
 */
using System.IO;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    internal class TxtRecord : DnsRecordBase
    {
        public string Text { get; private set; }

        internal TxtRecord(DnsRecordHeader header) : base(header) {}

        public override void Parse(Stream stream)
        {
            Text = new DnsTextReader().ReadMultipleText(stream, Header.DataLength);
        }
    }
}
