using System;
using System.Data;

namespace Lanlavik.Data
{
    /// <summary>
    /// Description d'une colonne de données : son nom et le type de sa valeur.
    /// </summary>
    [Serializable]
    public class ColumnDescription
    {
        private readonly Type _realType;

        /// <summary>Initialise la description ; <paramref name="realType"/> précise le type réel (énumération...).</summary>
        public ColumnDescription(string columnName, ColumnType columnType, Type realType)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }
            ColumnName = columnName;
            ColumnType = columnType;
            _realType = realType;
        }

        /// <summary>Initialise la description.</summary>
        public ColumnDescription(string columnName, ColumnType columnType) : this(columnName, columnType, null) { }

        /// <summary>Nom de la colonne.</summary>
        public string ColumnName { get; private set; }

        /// <summary>Type de la valeur de la colonne.</summary>
        public ColumnType ColumnType { get; private set; }

        /// <summary>Retourne le type .NET des valeurs de la colonne.</summary>
        public Type GetRealType()
        {
            if (_realType != null)
            {
                return _realType;
            }
            switch (ColumnType)
            {
                case ColumnType.String:
                case ColumnType.AnsiString: return typeof(string);
                case ColumnType.Integer: return typeof(int);
                case ColumnType.Long: return typeof(long);
                case ColumnType.Byte: return typeof(byte);
                case ColumnType.Boolean: return typeof(bool);
                case ColumnType.Date: return typeof(DateTime);
                case ColumnType.DateTimeOffset: return typeof(DateTimeOffset);
                case ColumnType.Decimal: return typeof(decimal);
                case ColumnType.Double: return typeof(double);
                case ColumnType.Single: return typeof(float);
                case ColumnType.Guid: return typeof(Guid);
                case ColumnType.ByteArray: return typeof(byte[]);
                case ColumnType.Reference:
                case ColumnType.CollectionObjects:
                case ColumnType.CollectionValues:
                case ColumnType.DataReader: return typeof(IDataReader);
                default: return typeof(object);
            }
        }
    }
}
