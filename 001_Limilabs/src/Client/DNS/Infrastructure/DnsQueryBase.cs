/*
 * Holds the DNS header fields and the question fields shared by requests and responses; only
 * subclasses set the header values, while Name, NsType and NsClass can be set by anyone.
 */
using Limilabs.Client.DNS.Constants;

namespace Limilabs.Client.DNS.Infrastructure
{
    abstract class DnsQueryBase
    {
        public ushort TransactionID { get; protected set; }

        public QueryResponse QueryResponse { get; protected set; }

        public OpCode OpCode { get; protected set; }

        public NsFlags NsFlags { get; protected set; }

        public RCode RCode { get; protected set; }

        public ushort Questions { get; protected set; }

        public ushort AnswerRRs { get; protected set; }

        public ushort AuthorityRRs { get; protected set; }

        public ushort AdditionalRRs { get; protected set; }

        public string Name { get; set; }

        public NsRecordType NsType { get; set; }

        public NsClass NsClass { get; set; }
    }
}
