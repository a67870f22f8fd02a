using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Lanlavik.Data.Internal
{
    /// <summary>Une colonne d'un enregistrement dynamique : son nom, son type et la valeur de la ligne courante.</summary>
    public class ColumnDescription
    {
        public ColumnDescription(string name, Type type)
        {
            Requires.NotNullOrEmpty(name, nameof(name));
            Name = name;
            // A null type is taken as object, so GetFieldType and GetDataTypeName never meet a
            // null type.
            Type = type ?? typeof(object);
        }

        public string Name { get; }

        public Type Type { get; }

        /// <summary>La valeur de la ligne courante (<c>null</c> : pas de valeur).</summary>
        public object Value { get; set; }

        /// <summary>Efface la valeur avant la ligne suivante.</summary>
        public void Clear()
        {
            Value = null;
        }
    }

    /// <summary>Les colonnes à remplir pour la ligne demandée ; <see cref="HasData"/> dit s'il y a une ligne.</summary>
    public class FieldsDataEventArgs : EventArgs
    {
        public Collection<ColumnDescription> Columns { get; set; }

        public bool HasData { get; set; }
    }

    /// <summary>Un <see cref="IDataRecord"/> dont les colonnes sont données à la construction et les valeurs lues dans ces colonnes.</summary>
    public abstract class DynamicColumnsDataRecord : IDataRecord
    {
        protected Collection<ColumnDescription> Columns { get; } = new Collection<ColumnDescription>();

        protected void AddColumnsDescription(Collection<ColumnDescription> columns)
        {
            Requires.NotNull(columns, nameof(columns));
            foreach (ColumnDescription column in columns)
            {
                Columns.Add(column);
            }
        }

        public int FieldCount => Columns.Count;

        public object this[int i] => GetValue(i);

        public object this[string name] => GetValue(GetOrdinal(name));

        public string GetName(int i) => Columns[i].Name;

        public string GetDataTypeName(int i) => Columns[i].Type.Name;

        public Type GetFieldType(int i) => Columns[i].Type;

        /// <summary>
        /// A missing value surfaces as DBNull.Value, the IDataRecord convention; IsDBNull accepts
        /// both null and DBNull.
        /// </summary>
        public object GetValue(int i) => Columns[i].Value ?? DBNull.Value;

        public int GetValues(object[] values)
        {
            // Copies only as many values as both sides hold: a 5-slot array over 3 columns gets 3
            // values and the call returns 3.
            int count = System.Math.Min(values.Length, Columns.Count);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        public int GetOrdinal(string name)
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                // Names match case-insensitively and the first match wins, so with duplicate names
                // the lowest ordinal is returned.
                if (string.Equals(Columns[i].Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            // An unknown name throws, so the name indexer throws too rather than returning DBNull.
            throw new IndexOutOfRangeException(name);
        }

        public bool IsDBNull(int i) => Columns[i].Value == null || Columns[i].Value is DBNull;

        /// <summary>
        /// Through Convert, a null value gives the type's default (false, 0); a DBNull value throws
        /// InvalidCastException.
        /// </summary>
        public bool GetBoolean(int i) => Convert.ToBoolean(Columns[i].Value);

        public byte GetByte(int i) => Convert.ToByte(Columns[i].Value);

        public char GetChar(int i) => Convert.ToChar(Columns[i].Value);

        /// <summary>
        /// Unlike the Convert getters, this cast needs the value to already be a Guid; null or
        /// another type throws.
        /// </summary>
        public Guid GetGuid(int i) => (Guid)Columns[i].Value;

        public short GetInt16(int i) => Convert.ToInt16(Columns[i].Value);

        public int GetInt32(int i) => Convert.ToInt32(Columns[i].Value);

        public long GetInt64(int i) => Convert.ToInt64(Columns[i].Value);

        public float GetFloat(int i) => Convert.ToSingle(Columns[i].Value);

        public double GetDouble(int i) => Convert.ToDouble(Columns[i].Value);

        public string GetString(int i) => Convert.ToString(Columns[i].Value);

        public decimal GetDecimal(int i) => Convert.ToDecimal(Columns[i].Value);

        public DateTime GetDateTime(int i) => Convert.ToDateTime(Columns[i].Value);

        public IDataReader GetData(int i) => (IDataReader)Columns[i].Value;

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return CopyTo((byte[])Columns[i].Value, fieldOffset, buffer, bufferoffset, length);
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            // Goes through GetString, so a null value reads as an empty char array.
            return CopyTo(GetString(i).ToCharArray(), fieldoffset, buffer, bufferoffset, length);
        }

        private static long CopyTo<T>(T[] source, long offset, T[] buffer, int bufferOffset, int length)
        {
            // A null buffer asks for the field length: the full source length is returned and
            // nothing is copied.
            if (buffer == null)
            {
                return source.Length;
            }
            // Copies min(length, source length - offset), never below 0: source 10, offset 8,
            // length 5 gives 2; offset 12 gives 0.
            int count = (int)System.Math.Max(0, System.Math.Min(length, source.Length - offset));
            Array.Copy(source, offset, buffer, bufferOffset, count);
            return count;
        }
    }
}
