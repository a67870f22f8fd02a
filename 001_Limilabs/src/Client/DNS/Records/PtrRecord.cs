/*
 * Creates a PTR record around its parsed header; the class adds no fields or parsing of its own.
 */
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Factory;

namespace Limilabs.Client.DNS.Records
{
    class PtrRecord : DnsRecordBase
    {
        internal PtrRecord(DnsRecordHeader header)
            : base(header)
        {
        }
    }
}
