using System;
using System.Collections.Generic;
using System.Text;

namespace Lanlavik
{
    /// <summary>
    /// Base 32 (alphabet A-Z, 2-7, no padding) of byte buffers, the text given as ASCII bytes.
    /// </summary>
    public static class BaseConverter
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static byte[] ToBase32Buffer(byte[] data)
        {
            Requires.NotNull(data, nameof(data));
            var text = new StringBuilder((data.Length * 8 + 4) / 5);
            int buffer = 0;
            int bits = 0;
            foreach (byte value in data)
            {
                buffer = (buffer << 8) | value;
                bits += 8;
                while (bits >= 5)
                {
                    text.Append(Alphabet[(buffer >> (bits - 5)) & 31]);
                    bits -= 5;
                }
            }

            if (bits > 0)
            {
                text.Append(Alphabet[(buffer << (5 - bits)) & 31]);
            }

            return Encoding.ASCII.GetBytes(text.ToString());
        }

        /// <summary>
        /// The bytes of a base 32 text (case, spaces and dashes ignored); a FormatException on another character.
        /// </summary>
        public static byte[] FromBase32Buffer(byte[] encoded)
        {
            Requires.NotNull(encoded, nameof(encoded));
            var result = new List<byte>(encoded.Length * 5 / 8);
            int buffer = 0;
            int bits = 0;
            foreach (byte character in encoded)
            {
                char symbol = char.ToUpperInvariant((char)character);
                if (symbol == '-' || symbol == ' ' || symbol == '=')
                {
                    continue;
                }

                int value = Alphabet.IndexOf(symbol);
                if (value < 0)
                {
                    throw new FormatException("Not a base 32 character: " + symbol);
                }

                buffer = (buffer << 5) | value;
                bits += 5;
                if (bits >= 8)
                {
                    result.Add((byte)(buffer >> (bits - 8)));
                    bits -= 8;
                }
            }

            return result.ToArray();
        }
    }
}
