// Stand-in for SQL Server: the TDS 7.4 wire format (packets, the tokens of the server's answers, the values
// of RPC parameters and of result columns), as the SqlClient of the .NET Framework and Mono writes and reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;

namespace Stubs.SqlServer
{
    /// <summary>The column kinds that the stand-in sends.</summary>
    internal enum ColumnKind { Int, BigInt, SmallInt, TinyInt, Bit, Float, Decimal, DateTime, Guid, String, Binary }

    /// <summary>One result set: column names and kinds, and its rows.</summary>
    internal sealed class ResultSet
    {
        public List<string> Names = new List<string>();
        public List<ColumnKind> Kinds = new List<ColumnKind>();
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>An error as SQL Server reports it (ERROR token).</summary>
    internal sealed class SqlError : Exception
    {
        public SqlError(int number, string message, byte severity = 16, byte state = 1) : base(message)
        {
            Number = number;
            Severity = severity;
            State = state;
        }

        public int Number { get; }
        public byte Severity { get; }
        public byte State { get; }
    }

    /// <summary>Reads the body of a client message.</summary>
    internal sealed class TdsReader
    {
        private readonly byte[] _data;

        public TdsReader(byte[] data, int position = 0)
        {
            _data = data;
            Position = position;
        }

        public int Position { get; set; }
        public bool AtEnd => Position >= _data.Length;
        public int Remaining() => _data.Length - Position;
        public byte Peek() => _data[Position];
        public byte Byte() => _data[Position++];
        public ushort UShort() { ushort v = BitConverter.ToUInt16(_data, Position); Position += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(_data, Position); Position += 4; return v; }
        public long Long() { long v = BitConverter.ToInt64(_data, Position); Position += 8; return v; }
        public byte[] Bytes(int count) { var b = new byte[count]; Array.Copy(_data, Position, b, 0, count); Position += count; return b; }
        public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
        public string BVarChar() => Unicode(Byte());

        /// <summary>Skips ALL_HEADERS (transaction descriptor, notifications).</summary>
        public void SkipAllHeaders()
        {
            int start = Position;
            int total = Int();
            Position = start + total;
        }

        /// <summary>Reads one RPC parameter value after its TYPE_INFO.</summary>
        public object Value()
        {
            byte type = Byte();
            switch (type)
            {
                case 0x26: // INTN
                    Byte();
                    switch (Byte())
                    {
                        case 0: return null;
                        case 1: return (long)Byte();
                        case 2: return (long)(short)UShort();
                        case 4: return (long)Int();
                        default: return Long();
                    }
                case 0x68: // BITN
                    Byte();
                    return Byte() == 0 ? null : (object)(Byte() != 0);
                case 0x6D: // FLTN
                    Byte();
                    switch (Byte())
                    {
                        case 0: return null;
                        case 4: return (double)BitConverter.ToSingle(Bytes(4), 0);
                        default: return BitConverter.ToDouble(Bytes(8), 0);
                    }
                case 0x6E: // MONEYN
                    Byte();
                    switch (Byte())
                    {
                        case 0: return null;
                        case 4: return Int() / 10000m;
                        default: long high = Int(); long low = (uint)Int(); return ((high << 32) | low) / 10000m;
                    }
                case 0x6A: case 0x6C: // DECIMALN, NUMERICN
                    {
                        Byte(); Byte(); byte scale = Byte();
                        int length = Byte();
                        if (length == 0) return null;
                        bool positive = Byte() == 1;
                        var bytes = Bytes(length - 1);
                        var mantissa = new BigInteger(bytes, isUnsigned: true);
                        decimal value = (decimal)mantissa / (decimal)BigInteger.Pow(10, scale);
                        return positive ? value : -value;
                    }
                case 0x6F: // DATETIMN
                    {
                        Byte();
                        int length = Byte();
                        if (length == 0) return null;
                        if (length == 4) return new DateTime(1900, 1, 1).AddDays(UShort()).AddMinutes(UShort());
                        int days = Int();
                        uint ticks = (uint)Int();
                        return new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks / 0.3));
                    }
                case 0x28: // DATE
                    return Byte() == 0 ? null : (object)DateOf(Bytes(3));
                case 0x2A: // DATETIME2
                    {
                        byte scale = Byte();
                        int length = Byte();
                        if (length == 0) return null;
                        long time = TimeOf(Bytes(length - 3), scale);
                        return DateOf(Bytes(3)).AddTicks(time);
                    }
                case 0x2B: // DATETIMEOFFSET: kept as its UTC time
                    {
                        byte scale = Byte();
                        int length = Byte();
                        if (length == 0) return null;
                        long time = TimeOf(Bytes(length - 5), scale);
                        DateTime utc = DateOf(Bytes(3)).AddTicks(time);
                        // The offset in minutes is read and dropped, so the value keeps only its
                        // UTC time, unlike SQL Server, which stores a datetimeoffset together with
                        // its offset.
                        UShort();
                        return utc;
                    }
                case 0x29: // TIME
                    {
                        byte scale = Byte();
                        int length = Byte();
                        if (length == 0) return null;
                        // A TIME value comes back as TimeSpan text, such as 13:45:30.5000000 at
                        // scale 7, rather than as a time value as SQL Server keeps it.
                        return TimeSpan.FromTicks(TimeOf(Bytes(length), scale)).ToString();
                    }
                case 0x24: // GUIDN
                    Byte();
                    return Byte() == 0 ? null : (object)new Guid(Bytes(16));
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR, NCHAR, VARCHAR, CHAR
                    {
                        ushort max = UShort();
                        Bytes(5);
                        bool unicode = type == 0xE7 || type == 0xEF;
                        byte[] bytes = max == 0xFFFF ? Plp() : Short();
                        // Non-Unicode text is decoded as Latin1 whatever collation the parameter
                        // carried, unlike SQL Server, which uses the collation's code page; for
                        // code page 1252 the two already differ in bytes 0x80 to 0x9F.
                        return bytes == null ? null : unicode ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                    }
                case 0xA5: case 0xAD: // VARBINARY, BINARY
                    return UShort() == 0xFFFF ? Plp() : Short();
                case 0xF1: // XML
                    {
                        if (Byte() != 0) { BVarChar(); BVarChar(); Unicode(UShort()); }
                        byte[] bytes = Plp();
                        return bytes == null ? null : Encoding.Unicode.GetString(bytes);
                    }
                default:
                    // Any type not handled above, such as a table-valued parameter or sql_variant,
                    // ends the call with error 8016 in this stub, unlike SQL Server, which accepts
                    // those types.
                    throw new SqlError(8016, $"The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Type 0x{type:X2} is not supported by this server.");
            }
        }

        private byte[] Short()
        {
            ushort length = UShort();
            return length == 0xFFFF ? null : Bytes(length);
        }

        private byte[] Plp()
        {
            ulong total = (ulong)Long();
            if (total == ulong.MaxValue) return null;
            var stream = new MemoryStream();
            for (int chunk = Int(); chunk != 0; chunk = Int())
            {
                stream.Write(_data, Position, chunk);
                Position += chunk;
            }
            return stream.ToArray();
        }

        private static DateTime DateOf(byte[] b) => new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16);

        private static long TimeOf(byte[] b, byte scale)
        {
            long units = 0;
            for (int i = b.Length - 1; i >= 0; i--) units = units << 8 | b[i];
            return units * (long)Math.Pow(10, 7 - scale);
        }
    }

    /// <summary>Builds the tokens of an answer and sends them as TDS packets.</summary>
    internal sealed class TdsWriter
    {
        /// <summary>Collation Latin1_General_CI_AS (LCID 1033, code page 1252).</summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly MemoryStream _body = new MemoryStream();
        private readonly BinaryWriter _w;

        public TdsWriter() { _w = new BinaryWriter(_body, Encoding.Unicode); }

        public void Byte(byte v) => _w.Write(v);
        public void UShort(int v) => _w.Write((ushort)v);
        public void Int(int v) => _w.Write(v);
        public void Long(long v) => _w.Write(v);
        public void Bytes(byte[] v) => _w.Write(v);
        public void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void USVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        /// <summary>ENVCHANGE with text values (database 1, language 2, packet size 4).</summary>
        public void EnvChange(byte type, string newValue, string oldValue)
        {
            byte[] n = Encoding.Unicode.GetBytes(newValue), o = Encoding.Unicode.GetBytes(oldValue);
            Byte(0xE3); UShort(3 + n.Length + o.Length); Byte(type);
            Byte((byte)newValue.Length); Bytes(n); Byte((byte)oldValue.Length); Bytes(o);
        }

        /// <summary>ENVCHANGE with binary values (collation 7, begin 8, commit 9, rollback 10).</summary>
        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3); UShort(3 + newValue.Length + oldValue.Length); Byte(type);
            Byte((byte)newValue.Length); Bytes(newValue); Byte((byte)oldValue.Length); Bytes(oldValue);
        }

        public void LoginAck(string program, Version version)
        {
            Byte(0xAD); UShort(1 + 4 + 1 + program.Length * 2 + 4);
            Byte(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(program);
            Byte((byte)version.Major); Byte((byte)version.Minor); Byte((byte)(version.Build >> 8)); Byte((byte)version.Build);
        }

        public void Error(SqlError e, string server, string procedure = "")
        {
            string message = e.Message.Length > 4000 ? e.Message.Substring(0, 4000) : e.Message;
            Byte(0xAA); UShort(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + procedure.Length * 2 + 4);
            Int(e.Number); Byte(e.State); Byte(e.Severity);
            USVarChar(message); BVarChar(server); BVarChar(procedure); Int(1);
        }

        /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).</summary>
        public void Done(byte token, bool more, bool error, long? count, bool select = false)
        {
            Byte(token);
            UShort((more ? 0x01 : 0) | (error ? 0x02 : 0) | (count.HasValue ? 0x10 : 0));
            UShort(select ? 0xC1 : 0);
            Long(count ?? 0);
        }

        public void ReturnStatus(int value) { Byte(0x79); Int(value); }

        public void Result(ResultSet result)
        {
            Byte(0x81); UShort(result.Names.Count);
            var wide = new bool[result.Names.Count];
            for (int i = 0; i < result.Names.Count; i++)
            {
                // Every column is flagged only as nullable, whatever its rows hold, unlike SQL
                // Server, which reports each column's own nullability and flags.
                Int(0); UShort(0x0001);
                ColumnKind kind = result.Kinds[i];
                wide[i] = result.Rows.Exists(r => r[i] is string s && s.Length > 4000 || r[i] is byte[] b && b.Length > 8000);
                TypeInfo(kind, wide[i], kind == ColumnKind.Decimal ? DecimalScale(result, i) : (byte)0);
                BVarChar(result.Names[i]);
            }
            foreach (object[] row in result.Rows)
            {
                Byte(0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    ColumnValue(result.Kinds[i], row[i], wide[i], result.Kinds[i] == ColumnKind.Decimal ? DecimalScale(result, i) : (byte)0);
                }
            }
        }

        /// <summary>RETURNVALUE: an OUTPUT parameter's value (an integer, a text or NULL), after the RETURNSTATUS.</summary>
        public void ReturnValue(int ordinal, string name, object value)
        {
            ColumnKind kind = value is string ? ColumnKind.String : value is long l && (l < int.MinValue || l > int.MaxValue) ? ColumnKind.BigInt : ColumnKind.Int;
            bool wide = value is string s && s.Length > 4000;
            Byte(0xAC); UShort(ordinal); BVarChar(name); Byte(0x01); Int(0); UShort(0x0001);
            TypeInfo(kind, wide, 0);
            ColumnValue(kind, value, wide, 0);
        }

        private void TypeInfo(ColumnKind kind, bool wide, byte scale)
        {
            switch (kind)
            {
                case ColumnKind.Int: Byte(0x26); Byte(4); break;
                case ColumnKind.BigInt: Byte(0x26); Byte(8); break;
                case ColumnKind.SmallInt: Byte(0x26); Byte(2); break;
                case ColumnKind.TinyInt: Byte(0x26); Byte(1); break;
                case ColumnKind.Bit: Byte(0x68); Byte(1); break;
                case ColumnKind.Float: Byte(0x6D); Byte(8); break;
                // Decimal columns always claim precision 38, with the scale taken from the largest
                // scale among the values, unlike SQL Server, which reports the column's declared
                // precision and scale.
                case ColumnKind.Decimal: Byte(0x6A); Byte(17); Byte(38); Byte(scale); break;
                case ColumnKind.DateTime: Byte(0x6F); Byte(8); break;
                case ColumnKind.Guid: Byte(0x24); Byte(16); break;
                // Every text column is sent as nvarchar(4000), or nvarchar(max) when a value is
                // longer, with the one fixed collation, unlike SQL Server, which reports each
                // column's declared type, length and collation.
                case ColumnKind.String: Byte(0xE7); UShort(wide ? 0xFFFF : 8000); Bytes(Collation); break;
                case ColumnKind.Binary: Byte(0xA5); UShort(wide ? 0xFFFF : 8000); break;
            }
        }

        private static byte DecimalScale(ResultSet result, int column)
        {
            byte scale = 0;
            foreach (object[] row in result.Rows)
                if (row[column] is decimal d) scale = Math.Max(scale, (byte)((decimal.GetBits(d)[3] >> 16) & 0xFF));
            return scale;
        }

        private void ColumnValue(ColumnKind kind, object value, bool wide, byte scale)
        {
            if (value == null)
            {
                if (kind == ColumnKind.String || kind == ColumnKind.Binary)
                {
                    if (wide) Long(-1); else UShort(0xFFFF);
                }
                else Byte(0);
                return;
            }
            switch (kind)
            {
                case ColumnKind.Int: Byte(4); Int(Convert.ToInt32(value)); break;
                case ColumnKind.BigInt: Byte(8); Long(Convert.ToInt64(value)); break;
                case ColumnKind.SmallInt: Byte(2); UShort(Convert.ToInt16(value)); break;
                case ColumnKind.TinyInt: Byte(1); Byte(Convert.ToByte(value)); break;
                case ColumnKind.Bit: Byte(1); Byte(Convert.ToBoolean(value) ? (byte)1 : (byte)0); break;
                case ColumnKind.Float: Byte(8); _w.Write(Convert.ToDouble(value)); break;
                case ColumnKind.Decimal:
                    {
                        decimal d = (decimal)value;
                        int[] bits = decimal.GetBits(d);
                        int own = (bits[3] >> 16) & 0xFF;
                        var mantissa = ((BigInteger)(uint)bits[2] << 64 | (BigInteger)(uint)bits[1] << 32 | (uint)bits[0]) * BigInteger.Pow(10, scale - own);
                        byte[] bytes = new byte[16];
                        mantissa.ToByteArray(isUnsigned: true).CopyTo(bytes, 0);
                        Byte(17); Byte(d < 0 ? (byte)0 : (byte)1); Bytes(bytes);
                        break;
                    }
                case ColumnKind.DateTime:
                    {
                        var dt = (DateTime)value;
                        Byte(8); Int((dt.Date - new DateTime(1900, 1, 1)).Days);
                        Int((int)Math.Min(25919999, Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3)));
                        break;
                    }
                case ColumnKind.Guid: Byte(16); Bytes(((Guid)value).ToByteArray()); break;
                case ColumnKind.String:
                case ColumnKind.Binary:
                    {
                        byte[] bytes = value as byte[] ?? Encoding.Unicode.GetBytes(value.ToString());
                        if (wide)
                        {
                            Long(bytes.Length);
                            if (bytes.Length > 0) { Int(bytes.Length); Bytes(bytes); }
                            Int(0);
                        }
                        else { UShort(bytes.Length); Bytes(bytes); }
                        break;
                    }
            }
        }

        /// <summary>Sends the tokens as one message of TDS packets.</summary>
        public void Send(Stream stream, byte type, int packetSize)
        {
            _w.Flush();
            byte[] body = _body.ToArray();
            int room = packetSize - 8;
            int offset = 0;
            byte id = 1;
            do
            {
                int length = Math.Min(room, body.Length - offset);
                bool last = offset + length >= body.Length;
                var header = new byte[] { type, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0 };
                stream.Write(header, 0, 8);
                stream.Write(body, offset, length);
                offset += length;
            }
            while (offset < body.Length);
            stream.Flush();
            _body.SetLength(0);
        }
    }
}
