/*
 * Decodes a well-known-services record body: an IPv4 address, a one-byte protocol number and a
 * bitmap in which each set bit marks a port. Parse sizes the bitmap from the header's data length,
 * reads the fixed fields, then GetKnownServices turns the bitmap into port numbers.
 */
using System.Net;
using System.Net.Sockets;
using System.IO;
using Limilabs.Client.DNS.Factory;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Client.DNS.Records
{
    internal class WksRecord : DnsRecordBase
    {
        public ProtocolType ProtocolType { get; set; }
        public IPAddress IpAddress { get; set; }
        public short[] Ports { get; set; }

        internal WksRecord(DnsRecordHeader header) : base(header) {}

        public override void Parse(Stream stream)
        {
            int mapSize = Header.DataLength - 4 - 1; // remove 4 from dataLength, because Address is 4 bytes long, and 1 bytes for Protocol number
            // For example a data length of 7 leaves a 2-byte bitmap covering ports 0 to 15; a
            // length under 5 cannot even hold the fixed fields and is rejected.
            if (mapSize < 0)
                throw new InvalidDataException("WKS record data is too short.");
            NetworkBinaryReader reader = new NetworkBinaryReader(stream);
          
            IpAddress = reader.ReadIPv4();
            ProtocolType = (ProtocolType)(reader.ReadByte());
            byte[] bitMap = reader.ReadBytes(mapSize);
            Ports = GetKnownServices(bitMap);
        }
		
        /// <summary>
        /// Scans each byte most significant bit first and collects the offsets of set bits. For a
        /// single byte 0x41 (binary 01000001) the result is {1, 7}.
        /// </summary>
        private static short[] GetKnownServices(byte[] bitMap)
        {
            // Sized for the worst case where every bit is set, then trimmed to the number found
            // before returning.
            short[] res = new short[bitMap.Length * 8];
            int resCtr = 0;

            int i;
            for (i=0; i<bitMap.Length; i++)
            {
                byte oneByte = bitMap[i];
                int bitNum = 0;
                // Runs eight times: b counts 7 down to 0, then wraps to 255 as a byte, which ends
                // the loop.
                for (byte b = 7; b != 255; b--)
                {
                    // The test happens before the shift, so the bit examined is the most significant
                    // remaining one; port numbers therefore equal the bit index.
                    int port = (i*8)+ (bitNum++);
                    if ((128 & oneByte) == 128)
                    {
                        res[resCtr] = (short)port;
                        resCtr++;
                    }
                    oneByte = (byte)(oneByte << 1);
                }
            }

            short[] shortRes = new short[resCtr];
            System.Array.Copy(res,0,shortRes,0,resCtr);
            return shortRes;
        }
    }
}
