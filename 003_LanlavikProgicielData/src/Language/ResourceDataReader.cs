/*
 * Exposes the strings of a resource assembly through the DbDataReader interface. The first time a
 * row or schema member is used, it builds the whole result as an in-memory DataTable. It then
 * forwards each read call to that table's DataTableReader. Load reads Schema and Schemas only
 * once, so they must be filled before the first such call, and later changes leave loaded rows as
 * they are. The language and country given to the constructor are put on every row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Lanlavik.Progiciel.Data.Language
{
    /// <summary>
    /// Reads the string resources of a resource assembly as rows, for a bulk copy into the database.
    /// Fields: 0 ResourceId, 1 LanguageId, 2 CountryId, 3 Text, 4 ModuleName, 5 ResourceName, 6 Target.
    /// A row's ResourceName is its entry key and its ResourceId is "resource set.key"; its module is the
    /// one registered in <see cref="Schemas"/> for the resource set, else <see cref="Schema"/>.
    /// </summary>
    internal class ResourceDataReader : DbDataReader
    {
        private readonly string _resourceDll;
        private readonly string _country;
        private readonly string _language;
        /// <summary>
        /// Null until the first call that goes through Reader, and it stays null if the reader is
        /// closed before any read.
        /// </summary>
        private DataTableReader _reader;

        public ResourceDataReader(string resourceDll, string country, string language)
        {
            _resourceDll = resourceDll;
            _country = country;
            _language = language;
            // The lookup ignores case, so a registered "Strings" also matches a resource set named
            // "STRINGS".
            Schemas = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Module of the resources whose resource set is not in <see cref="Schemas"/>.</summary>
        public string Schema { get; set; }

        /// <summary>Module of given resource sets, by resource set name.</summary>
        public Dictionary<string, string> Schemas { get; private set; }

        /// <summary>
        /// Builds the table at most once. Every override below except Close, IsClosed, Depth and
        /// RecordsAffected goes through here, so any of them can be the call that loads the
        /// assembly.
        /// </summary>
        private DataTableReader Reader
        {
            get
            {
                if (_reader == null)
                    _reader = Load().CreateDataReader();
                return _reader;
            }
        }

        private DataTable Load()
        {
            var table = new DataTable("Resources");
            // Every column is typed string, and the columns follow the order in which Load passes
            // the row values.
            foreach (string column in new[] { "ResourceId", "LanguageId", "CountryId", "Text", "ModuleName", "ResourceName", "Target" })
                table.Columns.Add(column, typeof(string));

            // The path is made absolute first, so a relative path is resolved against the current
            // directory.
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(_resourceDll));
            foreach (string manifestName in assembly.GetManifestResourceNames())
            {
                if (!manifestName.EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
                    continue;
                // Keeps the last dotted segment of the manifest name:
                // "App.Resources.Strings.resources" becomes "App.Resources.Strings" without its
                // suffix, whose extension ".Strings" trims to "Strings".
                string setName = Path.GetExtension(Path.GetFileNameWithoutExtension(manifestName)).TrimStart('.');
                // A name with no inner dot, such as "Strings.resources", has an empty extension,
                // so the whole name without ".resources" becomes the set name.
                if (setName.Length == 0)
                    setName = Path.GetFileNameWithoutExtension(manifestName);
                string module;
                if (!Schemas.TryGetValue(setName, out module))
                    module = Schema;
                using (var resources = new ResourceReader(assembly.GetManifestResourceStream(manifestName)))
                {
                    foreach (DictionaryEntry entry in resources)
                    {
                        // Entries whose value is not a string are skipped. Target is always added
                        // as null.
                        if (entry.Value is string)
                            table.Rows.Add(setName + "." + entry.Key, _language, _country, entry.Value, module, entry.Key, null);
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Closes only a reader that already exists, so closing before any read loads nothing.
        /// </summary>
        public override void Close()
        {
            if (_reader != null)
                _reader.Close();
        }

        public override bool Read() => Reader.Read();
        public override bool NextResult() => Reader.NextResult();
        public override int FieldCount => Reader.FieldCount;
        public override bool HasRows => Reader.HasRows;
        /// <summary>
        /// Reports false before the table is built, and checking it does not build the table.
        /// </summary>
        public override bool IsClosed => _reader != null && _reader.IsClosed;
        public override int Depth => 0;
        /// <summary>
        /// Returns -1, the DbDataReader value for a reader that changed no rows.
        /// </summary>
        public override int RecordsAffected => -1;
        public override object this[int ordinal] => Reader[ordinal];
        public override object this[string name] => Reader[name];
        public override string GetName(int ordinal) => Reader.GetName(ordinal);
        public override int GetOrdinal(string name) => Reader.GetOrdinal(name);
        public override Type GetFieldType(int ordinal) => Reader.GetFieldType(ordinal);
        public override string GetDataTypeName(int ordinal) => Reader.GetDataTypeName(ordinal);
        public override object GetValue(int ordinal) => Reader.GetValue(ordinal);
        public override int GetValues(object[] values) => Reader.GetValues(values);
        public override bool IsDBNull(int ordinal) => Reader.IsDBNull(ordinal);
        public override string GetString(int ordinal) => Reader.GetString(ordinal);
        public override bool GetBoolean(int ordinal) => Reader.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => Reader.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => Reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => Reader.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => Reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override DateTime GetDateTime(int ordinal) => Reader.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => Reader.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => Reader.GetDouble(ordinal);
        public override float GetFloat(int ordinal) => Reader.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => Reader.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => Reader.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => Reader.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => Reader.GetInt64(ordinal);
        public override IEnumerator GetEnumerator() => Reader.GetEnumerator();
    }
}
