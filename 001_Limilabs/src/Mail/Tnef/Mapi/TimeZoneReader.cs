/*
 * Walks a binary time-zone structure through the reader. It reads a fixed header, a UTF-16 key
 * name whose size comes from the header, then a count of rules, each with biases, reserved bytes,
 * three 32-bit year fields and two timestamps. Nothing is returned; afterwards the reader sits
 * just after the last rule.
 */
using System;
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;
using Limilabs.Mail.Tnef.Mapi.Values;

namespace Limilabs.Mail.Tnef.Mapi
{
    internal class TimeZoneReader
    {
        public void Read(BinaryReader reader)
        {
            var reservedType = reader.ReadByte();
            var flags = reader.ReadByte();
            var wTzDataSize = reader.ReadInt16();
            var reserved = reader.ReadInt16();

            // The key name takes wTzDataSize minus four bytes, decoded as UTF-16. For example, a
            // size of 20 gives 16 bytes, which is 8 characters.
            var keyName = CommonEncodings.Unicode.GetString(reader.ReadBytes(wTzDataSize - 2 - 2));

            var rules = reader.ReadInt16();

            // The rule count is a signed 16-bit value, so a zero or negative count reads no rules.
            for (var i = 0; i < rules; i++)
            {
                var reservedType2 = reader.ReadByte();
                var reservedFlags = reader.ReadByte();
                var reserved2 = reader.ReadInt16();

                // Any other value aborts with an exception, leaving the reader partway through the
                // rule.
                if (reserved2 != 0x003E)
                    throw new Exception("Incorrect reserved value - expected 0x003E");

                var bias = reader.ReadInt16();
                var standardBias = reader.ReadInt16();
                var reservedBytes = reader.ReadBytes(14); // x28 - 0x0B(bit)-10(bytes)-2(int)-1(int)-4(int)-4(int)
                var yearA = reader.ReadInt32();
                var yearB = reader.ReadInt32();
                var yearC = reader.ReadInt32();
                var timeA = new SysTimeMapiValue();
                timeA.Read(reader);
                var timeB = new SysTimeMapiValue();
                timeB.Read(reader);
            }
        }
    }
}
