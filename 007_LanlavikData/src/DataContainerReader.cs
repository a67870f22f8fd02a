/*
 * Reads back a stream that holds a series of BinaryFormatter graphs: a string array of column
 * names, a string array of assembly-qualified type names, then one object array per row. The
 * constructor rewinds the stream, so it must be seekable, and loads every row into a list up
 * front. Read then moves an index over that list, and the value getters read the stored object at
 * that index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Lanlavik.Data
{
    /// <summary>
    /// Lecteur des lignes écrites par un <see cref="DataContainer"/>. Le flux est lu en entier à
    /// la construction, depuis son début.
    /// </summary>
    [Serializable]
    public class DataContainerReader : IDataReader
    {
        private readonly string[] _names;
        private readonly Type[] _types;
        private readonly List<object[]> _rows = new List<object[]>();
        /// <summary>
        /// -1 means before the first row, so Read must be called before any value getter.
        /// </summary>
        private int _position = -1;
        private bool _isClosed;

        /// <summary>Lit le contenu du flux.</summary>
        public DataContainerReader(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            BinaryFormatter formatter = new BinaryFormatter();
            stream.Position = 0;
            _names = (string[])formatter.Deserialize(stream);
            string[] typeNames = (string[])formatter.Deserialize(stream);
            // A type name that cannot be resolved falls back to object instead of failing, so
            // GetFieldType reports object for that column.
            _types = Array.ConvertAll(typeNames, name => Type.GetType(name) ?? typeof(object));
            // Rows are read until the end of the stream; a stream holding only the two header
            // arrays gives zero rows, and the first Read returns false.
            while (stream.Position < stream.Length)
            {
                _rows.Add((object[])formatter.Deserialize(stream));
            }
        }

        private object[] Current
        {
            get
            {
                // Before the first Read (-1) or after the last row (index equal to Count), there
                // is no current row and every getter throws.
                if (_position < 0 || _position >= _rows.Count)
                {
                    throw new InvalidOperationException("No current row.");
                }
                return _rows[_position];
            }
        }

        public bool Read()
        {
            // The index stops at Count. With 2 rows, successive calls move it to 0, 1, 2 and
            // return true, true, false; later calls leave it at 2 and keep returning false.
            if (_position < _rows.Count)
            {
                _position++;
            }
            return _position < _rows.Count;
        }

        public bool NextResult() { return false; }
        /// <summary>
        /// Only sets the flag; the rows stay readable after Close.
        /// </summary>
        public void Close() { _isClosed = true; }
        public void Dispose() { Close(); }
        public int Depth { get { return 0; } }
        public bool IsClosed { get { return _isClosed; } }
        public int RecordsAffected { get { return -1; } }
        public int FieldCount { get { return _names.Length; } }
        public object this[int i] { get { return GetValue(i); } }
        public object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public string GetName(int i) { return _names[i]; }
        public Type GetFieldType(int i) { return _types[i]; }
        public string GetDataTypeName(int i) { return _types[i].Name; }

        public int GetOrdinal(string name)
        {
            // Names match without regard to case, and on duplicate names the first column wins.
            int index = Array.FindIndex(_names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                throw new IndexOutOfRangeException(name);
            }
            return index;
        }

        /// <summary>
        /// A stored null comes back as DBNull.Value, while the typed getters below cast the raw
        /// object.
        /// </summary>
        public object GetValue(int i) { return Current[i] ?? DBNull.Value; }
        public bool IsDBNull(int i) { return Current[i] == null || Current[i] is DBNull; }

        public int GetValues(object[] values)
        {
            // Copies as many values as both the array and the field count allow, and returns that
            // count.
            int count = System.Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        public DataTable GetSchemaTable()
        {
            // Only the name, ordinal and type columns are filled in the schema table.
            DataTable schema = new DataTable("SchemaTable");
            schema.Columns.Add("ColumnName", typeof(string));
            schema.Columns.Add("ColumnOrdinal", typeof(int));
            schema.Columns.Add("DataType", typeof(Type));
            for (int i = 0; i < FieldCount; i++)
            {
                schema.Rows.Add(_names[i], i, _types[i]);
            }
            return schema;
        }

        /// <summary>
        /// These getters unbox directly, so the stored type must match exactly: an int cell read
        /// through GetInt64 throws InvalidCastException.
        /// </summary>
        public bool GetBoolean(int i) { return (bool)Current[i]; }
        public byte GetByte(int i) { return (byte)Current[i]; }
        public char GetChar(int i) { return (char)Current[i]; }
        public DateTime GetDateTime(int i) { return (DateTime)Current[i]; }
        public decimal GetDecimal(int i) { return (decimal)Current[i]; }
        public double GetDouble(int i) { return (double)Current[i]; }
        public float GetFloat(int i) { return (float)Current[i]; }
        public Guid GetGuid(int i) { return (Guid)Current[i]; }
        public short GetInt16(int i) { return (short)Current[i]; }
        public int GetInt32(int i) { return (int)Current[i]; }
        public long GetInt64(int i) { return (long)Current[i]; }
        public string GetString(int i) { return (string)Current[i]; }
        public IDataReader GetData(int i) { return (IDataReader)Current[i]; }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            byte[] value = (byte[])Current[i];
            // With a null buffer, the whole length is returned so the caller can size a buffer
            // first.
            if (buffer == null)
            {
                return value.Length;
            }
            // Example: a 10-byte value with fieldOffset 4 and length 8 copies min(8, 6) = 6 bytes.
            int count = (int)System.Math.Min(length, value.Length - fieldOffset);
            Array.Copy(value, fieldOffset, buffer, bufferoffset, count);
            return count;
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            string value = (string)Current[i];
            if (buffer == null)
            {
                return value.Length;
            }
            int count = (int)System.Math.Min(length, value.Length - fieldoffset);
            value.CopyTo((int)fieldoffset, buffer, bufferoffset, count);
            return count;
        }
    }
}
