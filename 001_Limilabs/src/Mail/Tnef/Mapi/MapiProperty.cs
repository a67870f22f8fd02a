/*
 * Holds one MAPI property read from a TNEF stream. Read consumes its header (type, ID, optional
 * name, optional value count), then MapiPropertyParser reads the values and adds them through
 * AddValue. GetExpectedValueCount tells the parser how many values follow.
 */
namespace Limilabs.Mail.Tnef.Mapi
{
    using System.Collections.Generic;
    using Infrastructure.IO;
    using Values;

    internal class MapiProperty
    {
        private const ushort MultiValueInstanceFlag = 0x1000;

        private bool _isMultiValue;
        private int _valueCount;

        public MapiPropertyID Id { get; private set; }
        public MapiPopertyName Name { get; private set; }
        public MapiPropertyType Type { get; private set; }
        /// <summary>
        /// IDs from 0x8000 to 0xFFFE mark named properties, whose header carries a name record
        /// after the ID.
        /// </summary>
        public bool HasName
        {
            get
            {
                return (uint)Id >= 0x8000 && (uint)Id <= 0xFFFE;
            }
        }

        public List<MapiValue> Values { get; private set; }

        /// <summary>
        /// Returns null when no values have been added.
        /// </summary>
        public MapiValue GetFirstValue()
        {
            if (Values.Count > 0)
                return Values[0];
            return null;
        }

        public T GetFirstValue<T>() where T : class
        {
            return GetFirstValue() as T;
        }

        public MapiProperty()
        {
            Values = new List<MapiValue>();
        }

        /// <summary>
        /// Order matters: the multi-value decision needs Type, and ReadName needs Id, because
        /// HasName is computed from it.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            ReadType(reader);

            ApplyMultiValueToCertainTypes();

            Id = (MapiPropertyID)reader.ReadUInt16();

            ReadName(reader);
            ReadValueCount(reader);
        }

        private void ReadName(BinaryReader reader)
        {
            if (HasName == false)
                return;

            Name = new MapiPopertyName(reader);
        }

        private void ReadValueCount(BinaryReader reader)
        {
            if (_isMultiValue == false)
                return;

            // A count above int.MaxValue becomes negative after the cast, and the parser then
            // reads no values.
            _valueCount = (int)reader.ReadUInt32();
        }

        public int GetExpectedValueCount()
        {
            if (_isMultiValue == false)
                return 1;

            return _valueCount;
        }

        private void ApplyMultiValueToCertainTypes()
        {
            // These variable-length types always carry an explicit value count, even without the
            // multi-value flag.
            if (Type == MapiPropertyType.PT_STRING8
                    || Type == MapiPropertyType.PT_UNICODE
                    || Type == MapiPropertyType.PT_OBJECT
                    || Type == MapiPropertyType.PT_BINARY)
                _isMultiValue = true;
        }

        private void ReadType(BinaryReader reader)
        {
            Type = (MapiPropertyType)reader.ReadUInt16();
            // The flag bit is stripped from Type, so a raw 0x1003 gives multi-value true and Type
            // 0x0003.
            _isMultiValue = ((ushort)Type & MultiValueInstanceFlag) != 0;
            Type = (MapiPropertyType)((ushort)Type & ~MultiValueInstanceFlag);
        }

        public void AddValue(MapiValue value)
        {
            Values.Add(value);
        }

        public override string ToString()
        {
            if (HasName)
                return string.Format("Id={0}, Name={1}, Type={2}, FirstValue={3}", Id, Name, Type, GetFirstValue());

            return string.Format("Id={0},Type={1}, FirstValue={2}", Id, Type, GetFirstValue());
        }
    }
}
