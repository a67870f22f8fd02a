/*
 * Reads resource records out of a DNS message stream. RecordFactory parses the fixed header, using
 * NameReader for the owner name, then picks a record class by type and lets it parse its own data
 * from the same stream, which leaves the stream just past that record. NameReader follows
 * compressed names by jumping back within the stream, so the stream must be seekable and hold the
 * whole message from its first byte.
 */
using System;
using System.IO;
using System.Text;
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;
using Limilabs.Client.DNS.Constants;

namespace Limilabs.Client.DNS.Factory
{
    class DnsRecordHeader
    {
        public string Name { get; private set; }

        public NsRecordType NsType { get; private set; }

        public NsClass NsClass { get; private set; }

        public int TimeToLive { get; private set; }

        public Int16 DataLength { get; private set; }

        /// <summary>
        /// Fields follow the wire order: owner name, 16-bit type, 16-bit class, 32-bit time to live
        /// and 16-bit data length, leaving the stream at the first byte of record data.
        /// </summary>
        public void Parse(Stream stream)
        {
            Name = new NameReader().ReadName(stream);

            var reader = new NetworkBinaryReader(stream);
            NsType = (NsRecordType)reader.ReadInt16();
            NsClass = (NsClass)reader.ReadInt16();
            TimeToLive = reader.ReadInt32();
            DataLength = reader.ReadInt16();
        }
    }

    class DnsTextReader
    {
        /// <summary>
        /// Reads length-prefixed strings and joins them with no separator until recordSize bytes
        /// are used, each string costing its length plus one. For recordSize 12 holding 5 hello and
        /// 5 world: 12-6=6, 6-6=0, giving helloworld. The body runs at least once, so a recordSize
        /// of zero still reads one string.
        /// </summary>
        public string ReadMultipleText(Stream stream, int recordSize)
        {
            var reader = new NetworkBinaryReader(stream);
            var sb = new StringBuilder();
            do
            {
                int length = reader.ReadByte();
                sb.Append(reader.ReadText(length, CommonEncodings.ASCII));
                recordSize -= length + 1;
            } while (recordSize > 0);

            return sb.ToString();
        }

        /// <summary>
        /// One character-string: a length byte from 0 to 255 followed by that many ASCII bytes.
        /// </summary>
        public string ReadText(Stream stream)
        {
            var reader = new NetworkBinaryReader(stream);
            var length = reader.ReadByte();
            return reader.ReadText(length, CommonEncodings.ASCII);
        }
    }

    class NameReader
    {
        const byte StopByte = 0x00;

        /// <summary>Reads the name.</summary>
        /// <param name="stream">The stream.</param>
        internal string ReadName(Stream stream)
        {
            var sb = new StringBuilder();
            // start marks where this name begins; a compression pointer must point before it, so
            // each jump goes strictly backward and the recursion always ends.
            var start = stream.Position;
            var reader = new NetworkBinaryReader(stream);

            var next = reader.ReadByte();

            // A zero length byte ends the name, so the root name yields an empty string.
            while (next > StopByte)
            {
                switch (Isolate2MostSignificantBits(next))
                {
                    case 0xc0://11000000
                        // A pointer spans two bytes: the low six bits of this byte and the next
                        // byte form an offset from the message start. After reading the name found
                        // there, the position is restored to just after the pointer, and the name
                        // ends because a pointer is always its last part.
                        var pointer = GetPointer(reader, next);
                        // Compression pointers refer to a prior occurrence of a name.
                        if (pointer >= start)
                            throw new InvalidOperationException(
                                "There was a problem decompressing the DNS Message.");
                        var position = stream.Position;
                        stream.Position = pointer;
                        sb.Append(ReadName(stream));
                        stream.Position = position;
                        return sb.ToString();
                    case 0x00:
                        // Top bits 00 mean a plain label whose length is the byte itself, 1 to 63.
                        int length = next;
                        sb.Append(reader.ReadText(length, CommonEncodings.ASCII));
                        next = reader.ReadByte();
                        break;
                    case 0x40:
                    // Label types 01 and 10 end the name with the labels read so far.
                    case 0x80:
                        return sb.ToString();
                    default:
                        throw new InvalidOperationException(
                            "There was a problem decompressing the DNS Message.");
                }

                // The dot is added before a following label or pointer; for bytes 04 mail C0 0C
                // the result is mail. followed by the name stored at offset 12.
                if (next != StopByte)
                    sb.Append('.');
            }

            return sb.ToString();
        }

        uint Isolate2MostSignificantBits(uint next)
        {
            return 0xc0/*11000000*/ & next;
        }

        /// <summary>Gets the pointer.</summary>
        static int GetPointer(NetworkBinaryReader reader, uint next)
        {
            var offset = GetOffset(next);
            var b = reader.ReadByte();
            return b + offset;
        }

        /// <summary>Gets the offset.</summary>
        /// <param name="next">The next.</param>
        static int GetOffset(uint next)
        {
            // Clears the two pointer bits and moves the rest into the high byte: 0xC1 gives
            // 0x0100, and a second byte of 0x0C then makes pointer 268.
            return (int)((~0xc0/*11000000*/) & next) << 8;
        }
    }

    static class RecordFactory
    {
        /// <summary>
        /// The header must be parsed first because its type chooses the record class, which then
        /// reads its data from where the header stopped.
        /// </summary>
        public static DnsRecordBase Create(Stream stream)
        {
            var header = new DnsRecordHeader();
            header.Parse(stream);

            var record = CreateDnsRecord(header);
            record.Parse(stream);

            return record;
        }

        static DnsRecordBase CreateDnsRecord(DnsRecordHeader header)
        {
            switch (header.NsType)
            {
                case NsRecordType.A:
                    return new Limilabs.Client.DNS.Records.ARecord(header);
                case NsRecordType.AAAA:
                    return new Limilabs.Client.DNS.Records.AaaaRecord(header);
                case NsRecordType.MX:
                    return new Limilabs.Client.DNS.Records.MxRecord(header);
                case NsRecordType.RP:
                    return new Limilabs.Client.DNS.Records.RpRecord(header);
                case NsRecordType.MR:
                    return new Limilabs.Client.DNS.Records.MrRecord(header);
                case NsRecordType.MB:
                    return new Limilabs.Client.DNS.Records.MbRecord(header);
                case NsRecordType.MG:
                    return new Limilabs.Client.DNS.Records.MgRecord(header);
                case NsRecordType.NS:
                    return new Limilabs.Client.DNS.Records.NsRecord(header);
                case NsRecordType.CNAME:
                    return new Limilabs.Client.DNS.Records.CNameRecord(header);
                case NsRecordType.PTR:
                    return new Limilabs.Client.DNS.Records.PtrRecord(header);
                case NsRecordType.HINFO:
                    return new Limilabs.Client.DNS.Records.HInfoRecord(header);
                case NsRecordType.MINFO:
                    return new Limilabs.Client.DNS.Records.MInfoRecord(header);
                case NsRecordType.X25:
                    return new Limilabs.Client.DNS.Records.X25Record(header);
                case NsRecordType.TXT:
                    return new Limilabs.Client.DNS.Records.TxtRecord(header);
                case NsRecordType.LOC:
                    return new Limilabs.Client.DNS.Records.LocRecord(header);
                case NsRecordType.SOA:
                    return new Limilabs.Client.DNS.Records.SoaRecord(header);
                case NsRecordType.SRV:
                    return new Limilabs.Client.DNS.Records.SrvRecord(header);
                case NsRecordType.AFSDB:
                    return new Limilabs.Client.DNS.Records.AfsdbRecord(header);
                case NsRecordType.ATMA:
                    return new Limilabs.Client.DNS.Records.AtmaRecord(header);
                case NsRecordType.ISDN:
                    return new Limilabs.Client.DNS.Records.IsdnRecord(header);
                case NsRecordType.RT:
                    return new Limilabs.Client.DNS.Records.RtRecord(header);
                case NsRecordType.WKS:
                    return new Limilabs.Client.DNS.Records.WksRecord(header);
                // Any type without a case, including values the enum does not name, becomes an
                // UnknownRecord that keeps the header.
                default:
                    return new Limilabs.Client.DNS.Records.UnknownRecord(header);
            }
        }
    }
}
