/*
 * Builds typed SqlParameter objects from CLR values, with one GetParameter overload per value
 * type. Each overload fixes the SqlDbType and turns a null input into the matching SQL null.
 * Nullable overloads also set IsNullable. The object overload stores any value other than DBNull
 * as its BinaryFormatter bytes through GetSqlBinary, and the DBNull overload leaves SqlParameter
 * to infer the type from the value.
 */
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;

namespace Lanlavik.Data.SqlClient
{
    public static class SqlParameterHelper
    {
        #region Public Methods

        /// <summary>
        /// Defaults to DateTime2, so a column of the older DateTime type needs the three-argument
        /// overload.
        /// </summary>
        public static SqlParameter GetParameter(string name, DateTime? value)
        {
            return GetParameter(name, value, true);
        }

        public static SqlParameter GetParameter(string name, DateTime? value, bool isDateTime2)
        {
            // A null goes in as DBNull.Value in this branch and as SqlDateTime.Null in the
            // DateTime branch, and both send SQL NULL.
            if (isDateTime2)
            {
                SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.DateTime2);
                param.IsNullable = true;

                if (value == null)
                {
                    param.Value = DBNull.Value;
                }
                else
                {
                    param.Value = value.Value;
                }

                return param;
            }
            else
            {
                SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.DateTime);
                param.IsNullable = true;

                if (value == null)
                {
                    param.Value = SqlDateTime.Null;
                }
                else
                {
                    param.Value = value.Value;
                }

                return param;
            }
        }

        public static SqlParameter GetParameter(string name, decimal? value)
        {
            SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.Decimal);
            param.IsNullable = true;

            if (value == null)
            {
                param.Value = SqlDecimal.Null;
            }
            else
            {
                param.Value = value.Value;
            }

            return param;
        }

        /// <summary>
        /// Strings default to the Unicode NVarChar type.
        /// </summary>
        public static SqlParameter GetParameter(string name, string value)
        {
            return GetParameter(name, value, System.Data.SqlDbType.NVarChar);
        }

        public static SqlParameter GetParameter(string name, string value, System.Data.SqlDbType dbType)
        {
            SqlParameter param = new SqlParameter(name, dbType);

            // IsNullable is not set here, yet a null string still becomes SqlString.Null.
            if (value == null)
            {
                param.Value = SqlString.Null;
            }
            else
            {
                param.Value = new SqlString(value);
            }

            return param;
        }

        public static SqlParameter GetParameter(string name, Guid value)
        {
            SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.UniqueIdentifier);

            // A plain Guid has no null of its own, so a value that GuidHelper.IsEqual reports
            // equal to Guid.Empty is sent as SqlGuid.Null.
            if (GuidHelper.IsEqual(value, Guid.Empty))
            {
                param.Value = SqlGuid.Null;
            }
            else
            {
                param.Value = new SqlGuid(value);
            }

            return param;
        }

        /// <summary>
        /// This overload checks only for null, so Guid.Empty is sent as a real value here, unlike
        /// the plain Guid overload.
        /// </summary>
        public static SqlParameter GetParameter(string name, Guid? value)
        {
            SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.UniqueIdentifier);
            param.IsNullable = true;

            if (value == null)
            {
                param.Value = SqlGuid.Null;
            }
            else
            {
                param.Value = new SqlGuid(value.Value);
            }

            return param;
        }

        public static SqlParameter GetParameter(string name, int? value)
        {
            SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.Int);
            param.IsNullable = true;

            if (value == null)
            {
                param.Value = SqlInt32.Null;
            }
            else
            {
                param.Value = new SqlInt32(value.Value);
            }

            return param;
        }

        public static SqlParameter GetParameter(string name, long? value) 
        {
            SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.BigInt);
            param.IsNullable = true;

            if (value == null)
            {
                param.Value = SqlInt64.Null;
            }
            else
            {
                param.Value = new SqlInt64(value.Value);
            }

            return param;
        }

        public static SqlParameter GetParameter(string name, Stream value)
        {
            SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.VarBinary);
            param.IsNullable = true;

            if (value == null)
            {
                param.Value = SqlBinary.Null;
            }
            else
            {
                // Rewinds first so bytes the caller has already read are included. The stream must
                // therefore be seekable, and its Length must fit in an int for the buffer.
                value.Seek(0, SeekOrigin.Begin);

                byte[] buffer = new byte[value.Length];

                value.Read(buffer, 0, (int)value.Length);

                param.Value = buffer;
            }

            return param;
        }

        public static SqlParameter GetParameter(string name, double? value)
        {
            SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.Float);
            param.IsNullable = true;

            if (value == null)
            {
                param.Value = SqlDouble.Null;
            }
            else
            {
                param.Value = new SqlDouble(value.Value);
            }

            return param;
        }

        /// <summary>
        /// Uses the fixed-length Binary type, whereas the Stream overload uses VarBinary.
        /// </summary>
        public static SqlParameter GetParameter(string name, byte[] value)
        {
            SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.Binary);

            if (value == null)
            {
                param.Value = SqlBinary.Null;
            }
            else
            {
                param.Value = new SqlBinary(value);
            }

            return param;
        }

        /// <summary>
        /// Both branches give a parameter whose value is DBNull.Value, so SqlParameter infers the
        /// type from that value.
        /// </summary>
        public static SqlParameter GetParameter(string name, DBNull value)
        {
            if (value == null)
            {
                return new SqlParameter(name, DBNull.Value);
            }
            else
            {
                return new SqlParameter(name, value);
            }
        }

        public static SqlParameter GetParameter(string name, object value)
        {
            // This is a reference comparison, which holds because DBNull.Value is the single
            // DBNull instance. The inner call resolves to the DBNull overload as the more specific
            // match.
            if (value == DBNull.Value)
            {
                return GetParameter(name, DBNull.Value);
            }
            else
            {
                // Any other value, null included, goes through GetSqlBinary. A null comes back as
                // SqlBinary.Null.
                SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.Binary);

                param.Value = GetSqlBinary(value);

                return param;
            }
        }

        /// <summary>
        /// Writes the object graph with BinaryFormatter into a MemoryStream and wraps the bytes.
        /// The value's type must be serializable or Serialize throws.
        /// </summary>
        public static SqlBinary GetSqlBinary(object value)
        {
            if (value == null)
            {
                return SqlBinary.Null;
            }
            else
            {
                BinaryFormatter formatter = new BinaryFormatter();

                using (MemoryStream memStream = new MemoryStream())
                {
                    formatter.Serialize(memStream, value);

                    return new SqlBinary(memStream.ToArray());
                }
            }
        }

        /// <summary>
        /// A non-nullable bool always produces a set Bit value and never NULL.
        /// </summary>
        public static SqlParameter GetParameter(string name, bool value)
        {
            SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.Bit);

            param.Value = new SqlBoolean(value);

            return param;
        }

        public static SqlParameter GetParameter(string name, bool? value) 
        {
            SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.Bit);
            param.IsNullable = true;

            if (value == null)
            {
                param.Value = SqlBoolean.Null;
            }
            else
            {
                param.Value = new SqlBoolean(value.Value);
            }

            return param;
        }

        /// <summary>
        /// Builds a table-valued parameter: the Structured type, with TypeName naming the
        /// server-side table type that the DataTable's columns must match.
        /// </summary>
        public static SqlParameter GetParameter(string name, System.Data.DataTable value, string sqlDataTableTypeName) 
        {
            SqlParameter param = new SqlParameter(name, System.Data.SqlDbType.Structured);
            param.IsNullable = true;
            param.TypeName = sqlDataTableTypeName; //ex "eaihouseholdtype"

            if (value == null)
            {
                param.Value = SqlBoolean.Null;
            }
            else
            {
                param.Value = value;
            }

            return param;
        }
        #endregion
    }
}
