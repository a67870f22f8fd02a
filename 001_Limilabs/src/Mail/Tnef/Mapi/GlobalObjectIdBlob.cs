using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;
using Limilabs.Mail.Tnef.Mapi.Values;

namespace Limilabs.Mail.Tnef.Mapi
{
    internal class GlobalObjectIdBlob
    {
        /// <summary>
        /// Every blob must start with these 16 bytes; anything else is rejected.
        /// </summary>
        private readonly byte[] _expectedByteArrayId = {0x04, 0x00, 0x00, 0x00, 0x82, 0x00, 0xE0, 0x00, 0x74, 0xC5, 0xB7, 0x10, 0x1A, 0x82, 0xE0, 0x08};

        public byte[] Data { get; private set; }

        public string vCalUid { get; private set; }

        public void Read(BinaryReader reader)
        {
            var byteArrayID = reader.ReadBytes(16);
            var validId = ArrayUtils.AreEqual(byteArrayID, _expectedByteArrayId);
            if (!validId)
                throw new System.Exception("Incorrect id.");

            reader.ReadInt16(); // Must be 0x0000, can be safely ignored.
            reader.ReadByte(); // Year >= 0x2000. The year is the value of these two bytes, 
            reader.ReadByte(); // divided by 16, plus 1601.
            var creationTime = new SysTimeMapiValue();
            creationTime.Read(reader);
            reader.ReadBytes(8); // Must be 0x0000000000000000 , ignore
            var count = reader.ReadInt32(); // The number of remaining bytes in the header. Read this to save some time.
            Data = reader.ReadBytes(count);

            // Data is reread from its start, so the marker check sees its first 8 bytes.
            var newReader = new BinaryReader(new System.IO.MemoryStream(Data));
            var stream = CommonEncodings.ASCII.GetString(newReader.ReadBytes(8));

            // Without the vCal-Uid marker the whole block is read as a GUID, which must be exactly
            // 16 bytes.
            if (!CaseInsensitive.AreEqual("vCal-Uid", stream))
            {
                vCalUid = new System.Guid(Data).ToString();
                return;
            }

            // The NULL-terminated vCal data convert to a string is might be NULL terminated.
            newReader.ReadByte();
            // Length is count less the 8-byte marker and the skipped byte; e.g. count 45 leaves 36
            // bytes.
            vCalUid = BinaryMapiValue.RemoveZeros(CommonEncodings.ASCII.GetString(newReader.ReadBytes(count - 1 - 8)));
        }
    }
}
