/*
 * Builds an in-memory DataTable from an XmlDataReader. It first creates one nullable column per
 * row of the reader's schema table, then adds one DataRow per record, converting each field from
 * XmlConvertibleString to its column type. Double and decimal fields have their decimal separator
 * rewritten for the current culture before they are parsed. ImportXmlDataReaderFile does the same
 * for a file on disk: it reads the file through a trimmed XmlReader and can delete the file once
 * the table is built.
 */
using System;
using Lanlavik.Data;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using Lanlavik.Data.Xml;

namespace Lanlavik.Progiciel.Data.DatabaseUtils
{
    public static class DataTableHelper
    {
        public static DataTable ImportXmlDataReader(XmlDataReader dataReader)
        {
            DataTable schemaTable;
            DataTable resultTable = new DataTable();

            schemaTable = dataReader.GetSchemaTable();

            //creating columns for DataTable
            resultTable.Locale = CultureInfo.CurrentCulture;

            foreach (DataRow row in schemaTable.Rows)
            {
                DataColumn column = new DataColumn();

                column.ColumnName = row["ColumnName"].ToString();
                // Every column accepts nulls, so a missing field never causes a row to be
                // rejected.
                column.AllowDBNull = true;
                column.AutoIncrement = false;
                column.DataType = row["DataType"] as Type;
                resultTable.Columns.Add(column);
            }

            //add data
            while (dataReader.Read())
            {
                object[] items = new object[resultTable.Columns.Count];
                DataRow dataRow = resultTable.NewRow();

                for (int i = 0; i < dataRow.ItemArray.Length; i++)
                {
                    // Null fields stay null in items; a null entry in ItemArray takes the column
                    // default, which is DBNull here because none is set.
                    if (!dataReader.IsDBNull(i))
                    {
                        if (resultTable.Columns[i].DataType == typeof(double) || resultTable.Columns[i].DataType == typeof(decimal))
                        {
                            var valeur = ((XmlConvertibleString)dataReader.GetValue(i)).ToType(typeof(string), null) as string;
                            if (valeur != null)
                            {
                                // Rewrites StringHelper.DecimalSeparatorDot to the current
                                // culture's separator, so ChangeType, given a null provider,
                                // parses with the current culture; e.g. if that constant is '.'
                                // and the culture uses ',', "3.5" becomes "3,5" and parses to 3.5.
                                valeur = valeur.Replace(StringHelper.DecimalSeparatorDot.ToString(), CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                                items[i] = Convert.ChangeType(valeur, resultTable.Columns[i].DataType, null);
                            }
                        }
                        else
                        {
                            items[i] = ((XmlConvertibleString)dataReader.GetValue(i)).ToType(resultTable.Columns[i].DataType, null);
                        }
                    }
                    else
                    {
                        items[i] = null;
                    }
                }

                //add row
                dataRow.ItemArray = items;
                resultTable.Rows.Add(dataRow);
            }

            return resultTable;
        }

        public static DataTable ImportXmlDataReaderFile(string xmlFile, bool deleteFile)
        {
            DataTable dataTable;
            using (FileStream stream = File.Open(xmlFile, FileMode.Open, FileAccess.Read))
            {
                // Comments, processing instructions and whitespace are skipped, so the data reader
                // only meets content nodes.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;
                settings.IgnoreWhitespace = true;
                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    XmlDataReader dataReader = new XmlDataReader(reader);
                    dataTable = ImportXmlDataReader(dataReader);
                }
            }

            // Deletion runs only after both using blocks have closed the stream, so the file is no
            // longer held open; an exception from File.Delete reaches the caller even though the
            // table was already built.
            if (deleteFile)
            {
                if (!String.IsNullOrEmpty(xmlFile))
                {
                    if (File.Exists(xmlFile))
                    {
                        try
                        {
                            File.Delete(xmlFile);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
            }

            return dataTable;
        }
    }
}
