/*
 * Parses a MAPI property list: a 32-bit property count, then for each property its header followed
 * by as many values as the header announces, all from one shared reader.
 */
namespace Limilabs.Mail.Tnef.Mapi
{
    using System;
    using System.Collections.Generic;
    using Infrastructure.IO;
    using Values;

    internal class MapiPropertyParser
    {
        private readonly BinaryReader _reader;

        public MapiPropertyParser(BinaryReader reader)
        {
            this._reader = reader;
        }

        public List<MapiProperty> Parse()
        {
            List<MapiProperty> properties = new List<MapiProperty>();

            // A count above int.MaxValue turns negative and yields an empty list.
            int propertyCount = (int)_reader.ReadUInt32();
            for (int i = 0; i < propertyCount; i++)
            {
                var property = new MapiProperty();
                properties.Add(property);

                property.Read(_reader);

                // A factory per property reads from the same reader, so each value continues where
                // the header ended.
                var valueFactory = new MapiValueFactory(_reader);

                int expectedValueCount = property.GetExpectedValueCount();
                for (int j = 0; j < expectedValueCount; j++)
                {
                    MapiValue value = valueFactory.ReadNext(property.Type);
                    property.AddValue(value);
                }
            }

            return properties;
        }
    }
}
