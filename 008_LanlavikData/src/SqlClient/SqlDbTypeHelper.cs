using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System;
namespace Lanlavik.Data.SqlClient
{
    public static class SqlDbTypeHelper
    {
        /// <summary>
        /// Retourne le SqlDbType correspondant au type donné.
        /// </summary>
        public static SqlDbType GetSqlDBType(Type theType)
        {
            // Create a dummy parameter to get the DbType from.
            SqlParameter commandParameter = new SqlParameter();

            // Create a TypeConverter that allows you to convert
            // a Type to DbType and vice versa.
            TypeConverter converter =
                TypeDescriptor.GetConverter(commandParameter.DbType);

            // If the converter can convert from a Type
            // to a DbType.
            if (converter.CanConvertFrom(theType))
            {
                // Convert the type to a DbType and
                // set it on the parameter.
                commandParameter.DbType = (DbType)
                    converter.ConvertFrom(theType.Name);
            }
            else
            {
                // Same conversion as above. Any failure is swallowed, so the parameter keeps its
                // default DbType.
                try
                {
                    // This is generally for types that
                    // don't have a DbType equivalent
                    // like TimeSpan.
                    commandParameter.DbType = (DbType)
                       converter.ConvertFrom(theType.Name);
                }
                catch (Exception)
                {
                }
            }
            // Read back from the DbType set on the parameter. When neither conversion succeeded,
            // this is the parameter's default, NVarChar.
            return commandParameter.SqlDbType;
        }
    }
}
