/*
 * A timestamp value: reads a 64-bit FILETIME count of 100-nanosecond ticks since 1601 UTC and
 * converts it to a UTC DateTime.
 */
using System;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Mail.Tnef.Mapi.Values
{
    internal class SysTimeMapiValue : MapiValue
    {
        public DateTime Value { get; private set; }

        public override void Read(BinaryReader reader)
        {
            Value = DateTime.FromFileTimeUtc(reader.ReadInt64());
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
