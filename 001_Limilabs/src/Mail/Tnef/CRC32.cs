/*
 * Computes a table-driven, reflected CRC-32 over a byte range using the polynomial 0xEDB88320,
 * with the table built once when the class is initialised.
 */
namespace Limilabs.Mail.Tnef
{
    internal class CRC32
    {
        private static readonly uint[] _crc32Table = GetCRC32Table();

        /// <summary>
        /// Calculates CRC of specified array range.
        /// </summary>
        public static uint Calculate(byte[] buffer, int offset, int length)
        {
            // The register starts at zero and its final value is returned with no closing XOR, so
            // an empty range yields 0.
            uint crc = 0;
            int end = offset + length;

            for (int i = offset; i < end; i++)
            {
                crc = _crc32Table[((crc ^ buffer[i]) & 0xff)] ^ crc >> 8;
            }

            return crc;
        }

        private static uint[] GetCRC32Table()
        {
            var table = new uint[256];

            for (uint i = 0; i < 256; ++i)
            {
                uint s = i;
                for (int j = 0; j < 8; ++j)
                {
                    s = ((s & 1) == 1) ? (0xEDB88320 ^ s >> 1) : s >> 1;
                }
                table[i] = s;
            }
            return table;
        }
    }
}
