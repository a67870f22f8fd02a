/*
 * Reads a MAPI named-property record from the stream: a GUID, a 32-bit kind, then either a Unicode
 * name or a 32-bit numeric ID.
 */
namespace Limilabs.Mail.Tnef.Mapi
{
    using System;
    using Infrastructure.IO;
    using Values;

    internal class MapiPopertyName
    {
        private const uint MNID_ID = 0;
        private const uint MNID_STRING = 1;

        public Guid Guid { get; private set; }
        public string Name { get; private set; }
        public uint Id { get; private set; }

        public MapiPopertyName(BinaryReader reader)
        {
            var guidVal = new GuidMapiValue();
            guidVal.Read(reader);
            Guid = guidVal.Guid;

            uint type = reader.ReadUInt32();
            // Kind 1 fills only Name and kind 0 only Id; any other kind reads nothing further,
            // leaving Name null, Id zero and the stream just after the kind word.
            switch (type)
            {
                case MNID_STRING:
                    var textVal = new UnicodeMapiValue();
                    textVal.Read(reader);
                    Name = textVal.Text;
                    break;
                case MNID_ID:
                    Id = reader.ReadUInt32();
                    break;
            }
        }

        public override string ToString()
        {
            return string.Format("(Name={0}, Guid={1}, Id={2})", Name, Guid, Id);
        }
    }
}
