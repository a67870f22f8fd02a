/*
 * Builds the bytes of a DNS query for one host. The constructor fixes a random transaction ID and
 * a recursion-desired query with one question, leaving the answer, authority and additional counts
 * at zero. BuildDnsRequest writes the 12-byte header, then the encoded name, type and class, and
 * DnsUdpClient matches replies against the same TransactionID.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure.Net;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Infrastructure;

namespace Limilabs.Client.DNS.Query
{
    class DnsQueryRequest : DnsQueryBase
    {
        public string Host { get; set; }

        private static readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();

        /// <summary>
        /// The lock serializes threads sharing the one static generator; any 16-bit value may come
        /// out, zero included.
        /// </summary>
        private static ushort NewTransactionID()
        {
            var bytes = new byte[2];
            lock (_random)
                _random.GetBytes(bytes);
            return BitConverter.ToUInt16(bytes, 0);
        }

        public DnsQueryRequest(string host, NsRecordType nsType, NsClass nsClass)
        {
            Host = host;
            NsType = nsType;
            NsClass = nsClass;
            
            TransactionID = NewTransactionID();
            QueryResponse = QueryResponse.Query;
            OpCode = OpCode.QUERY;
            NsFlags = NsFlags.RD;
            Questions = 1;
        }

        /// <summary>Get an encoded version of the domain name.</summary>
        private byte[] GetHost()
        {
            var host = Host;
            var splittedHost = 0;
            var ms = new MemoryStream();

            if (NsType == NsRecordType.PTR)
            {
                var tokens = Host.Split(new[] { '.' }, 4);
                host = String.Format("{0}.{1}.{2}.{3}.in-addr.arpa", tokens[3], tokens[2], tokens[1], tokens[0]);
            }

            while (splittedHost < host.Length)
            {
                var indexOf = host.IndexOf(".", splittedHost, StringComparison.Ordinal);
                if (indexOf == -1)
                    indexOf = host.Length;

                var length = (byte)(indexOf - splittedHost);
                var tokenOfHost = host.Substring(splittedHost,length).ToCharArray();

                ms.WriteByte(length);
                ms.Write(CommonEncodings.ASCII.GetBytes(tokenOfHost, 0, tokenOfHost.Length), 0, tokenOfHost.Length);

                splittedHost = indexOf + 1;
            }
            ms.WriteByte(0x00);

            return ms.ToArray();
        }

        public byte[] BuildDnsRequest()
        {
            // The enum values already sit in their bit positions, which ParseFlags also relies on
            // by masking without shifting, so OR-ing them forms the flags word.
            var flags = (ushort)((ushort)QueryResponse | (ushort)OpCode | (ushort)NsFlags);

            // Each field is widened to int, converted to network order and shifted down 16 bits,
            // so BitConverter emits its two bytes most significant first; an ID of 0x1234 is
            // written as 12 34.
            var transactionID = BitConverter.GetBytes((ushort)(NetworkOrder.HostToNetworkOrder((int)TransactionID) >> 16));
            var flags2 = BitConverter.GetBytes((ushort)(NetworkOrder.HostToNetworkOrder((int)flags) >> 16));
            var questions = BitConverter.GetBytes((ushort)(NetworkOrder.HostToNetworkOrder((int)Questions) >> 16));
            var answerRRs = BitConverter.GetBytes((ushort)(NetworkOrder.HostToNetworkOrder((int)AnswerRRs) >> 16));
            var authorityRRs = BitConverter.GetBytes((ushort)(NetworkOrder.HostToNetworkOrder((int)AuthorityRRs) >> 16));
            var additionalRRs = BitConverter.GetBytes((ushort)(NetworkOrder.HostToNetworkOrder((int)AdditionalRRs) >> 16));
            
            var nsType = BitConverter.GetBytes((ushort)(NetworkOrder.HostToNetworkOrder((int)NsType) >> 16));
            var nsClass = BitConverter.GetBytes((ushort)(NetworkOrder.HostToNetworkOrder((int)NsClass) >> 16));
            
            var host = GetHost();

            var stream = new MemoryStream();
            stream.Write(transactionID, 0, transactionID.Length);
            stream.Write(flags2, 0, flags2.Length);
            stream.Write(questions, 0, questions.Length);
            stream.Write(answerRRs, 0, answerRRs.Length);
            stream.Write(authorityRRs, 0, authorityRRs.Length);
            stream.Write(additionalRRs, 0, additionalRRs.Length);
            
            stream.Write(host, 0, host.Length);
            
            stream.Write(nsType, 0, nsType.Length);
            stream.Write(nsClass, 0, nsClass.Length);

            return stream.ToArray();
        }
    }
}
