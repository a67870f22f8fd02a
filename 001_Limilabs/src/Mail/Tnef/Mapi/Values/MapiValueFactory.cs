/*
 * Maps a MAPI property type to a value object and has it read itself from the shared reader, so
 * the stream advances by exactly what that value consumes.
 */
namespace Limilabs.Mail.Tnef.Mapi.Values
{
    using System;
    using Infrastructure.IO;

    internal class MapiValueFactory
    {
        private readonly BinaryReader _reader;

        public MapiValueFactory(BinaryReader reader)
        {
            this._reader = reader;
        }

        public MapiValue ReadNext(MapiPropertyType type)
        {
            // Creation and reading are paired, so callers only ever get a value that has already
            // been read.
            MapiValue val = Create(type);
            val.Read(_reader);
            return val;
        }

        private MapiValue Create(MapiPropertyType type)
        {
            switch (type)
            {
                case MapiPropertyType.PT_NULL:
                    return new NullValue();
                case MapiPropertyType.PT_LONG:
                    return new LongMapiValue();
                case MapiPropertyType.PT_BOOLEAN:
                    return new BoolMapiValue();
                case MapiPropertyType.PT_I2:
                case MapiPropertyType.PT_FLOAT:
                case MapiPropertyType.PT_ERROR:
                    // These types are kept as uninterpreted bytes: four here and eight for the
                    // group below.
                    return new RawValue(4);
                case MapiPropertyType.PT_DOUBLE:
                case MapiPropertyType.PT_CURRENCY:
                case MapiPropertyType.PT_APPTIME:
                case MapiPropertyType.PT_I8:
                    return new RawValue(8);
                case MapiPropertyType.PT_UNICODE:
                    return new UnicodeMapiValue();
                case MapiPropertyType.PT_STRING8:
                    return new String8MapiValue();
                case MapiPropertyType.PT_OBJECT:
                case MapiPropertyType.PT_BINARY:
                    return new BinaryMapiValue();
                // PT_CLSID values reuse the GUID reader that named-property records also use.
                case MapiPropertyType.PT_CLSID:
                    return new GuidMapiValue();
                case MapiPropertyType.PT_SYSTIME:
                    return new SysTimeMapiValue();

                // An unrecognised type throws and aborts the whole property list, since its value
                // length cannot be known and the data after it could not be located.
                default:
                    throw new Exception("Unknown Mapi property type: " + type.ToString());
            }
        }
    }
}
