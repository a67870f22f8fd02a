/*
 * Wraps a TNEF attribute whose data is a MAPI property list, parsed eagerly, with lookups by
 * property ID or by named-property GUID and numeric ID.
 */
namespace Limilabs.Mail.Tnef.Attributes
{
    using System;
    using System.Collections.Generic;
    using Infrastructure.IO;
    using Mapi;

    internal class MapiAttribute : TnefAttribute
    {
        internal List<MapiProperty> Properties { get; private set; }

        /// <summary>
        /// Parsing happens here, so malformed data makes construction, and thus
        /// TnefAttributeFactory.Create, throw.
        /// </summary>
        public MapiAttribute(TnefBlock block) : base(block)
        {
            var mapiParser = new MapiPropertyParser(new BinaryReader(new System.IO.MemoryStream(block.Data)));
            Properties = mapiParser.Parse();
        }

        public MapiProperty FindProperty(MapiPropertyID propertyId)
        {
            return Properties.Find(x => x.Id == propertyId);
        }

        public MapiProperty FindProperty(Guid nameGuid, int nameId)
        {
            // Properties without a Name record are skipped; the first match wins, and null comes
            // back when none matches.
            return Properties.Find(x => x.Name != null && x.Name.Guid == nameGuid && x.Name.Id == nameId);
        }

        public T FirstValueForProperty<T>(MapiPropertyID propertyId) where T : class
        {
            var mapiProperty = FindProperty(propertyId);
            if (mapiProperty == null)
                return null;

            // Null also results when the property has no values or its first value is not a T.
            return mapiProperty.GetFirstValue<T>();
        }

        public T FirstValueForProperty<T>(Guid nameGuid, int nameId) where T : class
        {
            var mapiProperty = FindProperty(nameGuid, nameId);
            if (mapiProperty == null)
                return null;

            return mapiProperty.GetFirstValue<T>();
        }
    }
}
