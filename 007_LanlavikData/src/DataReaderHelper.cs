using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Lanlavik.Diagnostics;

namespace Lanlavik.Data
{
    /// <summary>
    /// Classe Helper sur l'objet IDataREader
    /// </summary>
    public static class DataReaderHelper
    {
        /// <summary>
        /// Retourne la valeur du champ d'un IDataREader ou une valeur par défaut en cas de DBNull.
        /// </summary>
        /// <typeparam name="T">Type de la valeur de la colonne</typeparam>
        /// <param name="dataReader">Instance IDataREader de la base</param>
        /// <param name="nomChamp">Nom de la colonne</param>
        /// <param name="valeurSiDBNull">Valeur par défaut dans le cas où la valeur d'un champ en base de donnée est null.</param>
        /// <returns></returns>
        public static T GetValue<T>(this IDataReader dataReader, string nomChamp, T valeurSiDBNull)
        {
            if (dataReader[nomChamp] == DBNull.Value)
            {
                return valeurSiDBNull;
            }

            // The cast unboxes, so T must be the exact stored type. An Int32 column read as long
            // throws InvalidCastException.
            return (T)dataReader[nomChamp];
        }

        /// <summary>
        /// Retourne la valeur du champ d'un IDataREader.
        /// </summary>
        /// <typeparam name="T">Type de la valeur de la colonne</typeparam>
        /// <param name="dataReader">Instance IDataREader de la base</param>
        /// <param name="nomChamp">Nom de la colonne</param>
        /// <returns></returns>
        public static T GetValue<T>(this IDataReader dataReader, string nomChamp) where T : struct
        {
            //on lève une exception si la valeur n'a pas été renseigné en base
            if (dataReader[nomChamp] == DBNull.Value)
            {
                // Value types have no null to return, so a missing value is an error here, unlike
                // the overload with a default.
                throw new InvalidOperationException("La valeur n'est pas renseignée en base.");
            }
            return (T)dataReader[nomChamp];
        }

        /// <summary>
        /// Retourne la valeur du champ d'un IDataREader.
        /// </summary>
        /// <typeparam name="T">Type de la valeur de la colonne de type less</typeparam>
        /// <param name="dataReader">Instance IDataREader de la base</param>
        /// <param name="nomChamp">Nom de la colonne</param>
        /// <returns></returns>
        public static T GetBinaryObject<T>(IDataRecord dataReader, string nomChamp)
        {
            if (dataReader[nomChamp] == DBNull.Value)
            {
                // DBNull gives default(T). Otherwise the column must hold a byte array produced by
                // BinaryFormatter serialization.
                return default(T);
            }
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream serializationStream = new MemoryStream((byte[])dataReader[nomChamp]))
            {
                return (T)formatter.Deserialize(serializationStream);
            }
        }

        /// <summary>
        /// Retourne la valeur du champ d'un IDataREader.
        /// </summary>
        /// <param name="dataReader">Instance IDataREader de la base</param>
        /// <param name="nomChamp">Nom de la colonne</param>
        /// <returns></returns>
        /// <exception cref="InvalidCastException"> Chaîne recherchée comme String mais valeur non compatiable</exception>
        public static String GetStringValue(this IDataReader dataReader, string nomChamp)
        {
            if (dataReader[nomChamp] == DBNull.Value)
            {
                return null;
            }
            return (String)dataReader[nomChamp];
        }

        /// <summary>
        /// Retourne la valeur du champ d'un IDataREader sous forme de Nullable&gt;T&lt;
        /// </summary>
        /// <typeparam name="T">Type de valeur</typeparam>
        /// <param name="dataReader">Instance IDataREader de la base</param>
        /// <param name="nomChamp">Nom de la colonne</param>
        /// <returns></returns>
        public static Nullable<T> GetNullableValue<T>(IDataReader dataReader, string nomChamp) where T : struct
        {
            if (dataReader[nomChamp] == DBNull.Value)
            {
                return null;
            }

            // DBNull maps to a null Nullable<T>. Otherwise the same exact-type unboxing rule as
            // GetValue applies.
            return (T)dataReader[nomChamp];
        }

        /// <summary>
        /// Méthode GetGuidValue.
        /// </summary>
        /// <param name="dataReader"></param>
        /// <param name="nomChamp"></param>
        /// <returns></returns>
        public static Guid GetGuidValue(IDataReader dataReader, string nomChamp)
        {
            object value = dataReader[nomChamp];

            if (value == DBNull.Value)
            {
                // DBNull maps to Guid.Empty, so an empty value and a missing one cannot be told
                // apart.
                return Guid.Empty;
            }

            if (value is Guid)
            {
                return (Guid)value;
            }

            string stringValue = value as string;
            if (stringValue != null)
            {
                return new Guid(stringValue);
            }

            // Values that are neither Guid nor string are rejected rather than converted.
            throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Impossible to cast object : {0}", value.GetType()));
        }

        /// <summary>
        /// Méthode GetValue.
        /// </summary>
        /// <typeparam name="TEnum">type..</typeparam>
        /// <param name="reader"> reader.</param>
        /// <param name="fieldName"> fieldName.</param>
        /// <param name="defaultValue"> defaultValue.</param>
        /// <returns></returns>
        public static TEnum GetEnumValue<TEnum>(IDataRecord reader, string fieldName, TEnum defaultValue)
        {
            // defaultValue is returned for DBNull, for an unparsable value and for an ordinal
            // outside the record.
            TEnum result = defaultValue;

            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            //on vérifie s'il l'enum a les bons attributs
            EnumHelper.CheckEnumAttributes(typeof(TEnum));

            if (reader[fieldName] != DBNull.Value)
            {
                int fieldIndex = reader.GetOrdinal(fieldName);
                if (fieldIndex >= 0 && fieldIndex < reader.FieldCount)
                {
                    Type fieldType = reader.GetFieldType(fieldIndex);
                    object fieldValue = reader.GetValue(fieldIndex);

                    //soit c'est une string
                    if (fieldType == typeof(string))
                    {
                        // A string value that does not parse falls back to the default instead of
                        // throwing.
                        if (!EnumHelper.Parse(fieldValue as string, out result))
                        {
                            result = defaultValue;
                        }
                    }
                    else if (fieldType == typeof(int) || fieldType == typeof(short))
                    {
                        //soit c'est un int
                        Nullable<int> intFieldValue = null;
                        if (fieldValue != null)
                        {
                            // Int16 columns are widened to int so one parse path serves both
                            // types.
                            intFieldValue = Convert.ToInt32(fieldValue, CultureInfo.CurrentCulture);
                        }

                        if (intFieldValue.HasValue)
                        {
                            if (!EnumHelper.Parse<TEnum>(intFieldValue.Value, out result))
                            {
                                result = defaultValue;
                            }
                        }
                    }
                    else
                    {
                        // Any other column type throws, long and byte included.
                        throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, "Doesn't support type {0}.", fieldType));
                    }
                }
                else
                {
                    // An ordinal outside the record is only traced, and the default is returned.
                    Trace.WriteLine(
                        String.Format(
                        CultureInfo.CurrentCulture, "DataReaderHelper.GetEnumValue(): Unable to get field index for column {0}", fieldName));
                }
            }
            return result;
        }

        /// <summary>
        /// Méthode GetValue.
        /// </summary>
        /// <typeparam name="TEnum">type..</typeparam>
        /// <param name="reader"> reader.</param>
        /// <param name="fieldName"> fieldName.</param>
        /// <returns></returns>
        public static TEnum GetEnumValue<TEnum>(IDataRecord reader, string fieldName)
        {
            return GetEnumValue<TEnum>(reader, fieldName, default(TEnum));
        }
    }
}
