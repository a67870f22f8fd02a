using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// SqlDbTypeHelper
    /// </summary>
    public static class SqlDbTypeHelper
    {
        /// <summary>
        /// Maps a Framework type value, expressed as a Type object,
        /// to a SqlDbType enumeration value.
        /// Note that there is no one-to-one mapping between framework types
        /// and SqlDbType values. In addition, the behavior of this method
        /// is constrained by the behavior of the DbType property, which
        /// cannot, for example, recognize a Framework type of short.
        /// Use this method only when you want to infer the framework type
        /// from a given SqlDbType value. As an example of the limitations
        /// in the behavior of this method, calling DbType.Xml returns
        /// a SqlDbType of NVarChar.
        /// </summary>
        /// <param name="theType">The name of the framework type to map.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static SqlDbType GetSqlDBType(Type theType)
        {
            // A new SqlParameter starts at DbType String, so an unconverted type maps to NVarChar.
            SqlParameter p = new SqlParameter();
            TypeConverter tc = TypeDescriptor.GetConverter(p.DbType);

            // Both branches convert the type's short name to a DbType member; only the second
            // swallows a failure.
            if (tc.CanConvertFrom(theType))
            {
                // Direct convert type 
                p.DbType = (DbType)tc.ConvertFrom(theType.Name);
            }
            else
            {
                // Try to convert type anyway
                try
                {
                    // Use Name instead of ToString() because, for example
                    // ToString() would yield "System.String" instead of "String" 
                    // and "System.DateTime" instead of "DateTime".
                    p.DbType = (DbType)tc.ConvertFrom(theType.Name);
                }
                catch (Exception)
                {
                }
            }

            // Read through SqlDbType, which the parameter derives from the DbType set above.
            return p.SqlDbType;
        }
    }
}
