/*
 * Parses a complete DNS reply from a buffer or stream: the header, the question, then the answer,
 * authority and additional sections, each record built through RecordFactory. The sections must be
 * read in this order because they share one sequential stream. Compressed names jump back into
 * that stream, so it has to start at the message's first byte.
 */
using System.IO;
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.Net;
using Limilabs.Infrastructure.IO;
using Limilabs.Client.DNS.Constants;
using Limilabs.Client.DNS.Factory;
using Limilabs.Client.DNS.Infrastructure;
using Limilabs.Client.DNS.Records;

namespace Limilabs.Client.DNS.Query
{
    class DnsQueryResponse : DnsQueryBase
    {
        public DnsRecordBase[] Answers { get; private set; }

        public DnsRecordBase[] AuthoritiveNameServers { get; private set; }

        public DnsRecordBase[] AdditionalRecords { get; private set; }

        public string RequestName { get; private set; }

        internal void Read(byte[] buffer)
        {
            Read(new MemoryStream(buffer));
        }

        internal void Read(Stream stream)
        {
            var reader = new NetworkBinaryReader(stream);

            TransactionID = reader.ReadUInt16();
            ParseFlags(reader.ReadUInt16());
            Questions = reader.ReadUInt16();
            AnswerRRs = reader.ReadUInt16();
            AuthorityRRs = reader.ReadUInt16();
            AdditionalRRs = reader.ReadUInt16();

            // One question entry is read here, its name, type and class, before the record
            // sections begin.
            RequestName = new NameReader().ReadName(stream);
            NsType = (NsRecordType) reader.ReadUInt16();
            NsClass = (NsClass) reader.ReadUInt16();

            ReadAnswers(stream);
            ReadAuthoritiveNameServers(stream);
            ReadAdditionalRecords(stream);
        }

        private void ParseFlags(ushort flags)
        {
            // Bits are masked but left in place: bit 15 is the response flag, bits 11 to 14 the
            // opcode, bits 4 to 10 the flags and bits 0 to 3 the result code.
            QueryResponse = (QueryResponse) (ushort) (flags & 0x8000/*1000000000000000*/);
            OpCode = (OpCode) (ushort) (flags & 0x7800/*0111100000000000*/);
            NsFlags = (NsFlags) (ushort) (flags & 0x07f0/*0000011111110000*/);
            RCode = (RCode) (ushort) (flags & 0x000f/*0000000000001111*/);
        }

        private void ReadAdditionalRecords(Stream stream)
        {
            // The array length comes from the header count, so a count of zero gives an empty
            // array, not null.
            AdditionalRecords = new DnsRecordBase[AdditionalRRs];

            for (int i = 0; i < AdditionalRRs; i++)
            {
                AdditionalRecords[i] = RecordFactory.Create(stream);
            }
        }

        private void ReadAuthoritiveNameServers(Stream stream)
        {
            AuthoritiveNameServers = new DnsRecordBase[AuthorityRRs];

            for (int i = 0; i < AuthorityRRs; i++)
            {
                AuthoritiveNameServers[i] = RecordFactory.Create(stream);
            }
        }

        private void ReadAnswers(Stream stream)
        {
            Answers = new DnsRecordBase[AnswerRRs];

            for (int i = 0; i < AnswerRRs; i++)
            {
                Answers[i] = RecordFactory.Create(stream);
            }
        }

        public List<T> AnswersAs<T>() where T : DnsRecordBase
        {
            // Keeps the answers of type T in their original order; AnswersAs<MxRecord>() on an A,
            // MX, MX reply returns the two MX records.
            return new List<DnsRecordBase>(Answers).FindAll(x => x is T).ConvertAll(x => (T)x);
        }
    }
}
