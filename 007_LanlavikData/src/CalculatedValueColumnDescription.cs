/*
 * Describes a column whose value is calculated rather than stored, and records each property it
 * depends on as a DependOnAttribute.
 */
using System;
using Lanlavik.ComponentModel;
using Lanlavik.Data.SqlClient;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data
{
    /// <summary>
    /// Description d'une colonne calculée non stockée en base
    /// </summary>
    [Serializable]
    public sealed class CalculatedValueColumnDescription : PropertyWithAttributesDescription
    {
        /// <summary>
        /// A single shared named object, exposed through FieldCalculated.
        /// </summary>
        private static readonly Object _fieldCalculated = new NamedObject("DynamicViewCalculatedValue");

        public static Object FieldCalculated
        {
            get
            {
                return _fieldCalculated;
            }
        }

        public CalculatedValueColumnDescription(String columnName, ColumnType columnType, params String[] dependOnPropertyNames) :
            base(columnName, columnType, null)
        {
            // A null or empty dependency list throws ArgumentException, so at least one name is
            // required.
            if (dependOnPropertyNames == null || dependOnPropertyNames.IsEmpty())
            {
                throw new ArgumentException("This description should define dependent properties");
            }

            // Names are not deduplicated; each one adds its own attribute.
            foreach (var dependOnPropertyName in dependOnPropertyNames)
            {
                Attributes.Add(new DependOnAttribute(dependOnPropertyName));
            }
        }
    }
}
