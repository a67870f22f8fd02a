/*
 * Exposes an XML document of tables as a forward-only IDataReader, where the attributes of each
 * record element are the field values of one row. A private state machine drives it: ReadNode
 * advances the wrapped XmlReader by one node and classifies it, and Read, NextResult and
 * PrepareSchemaTable loop over it, keeping the last classification in _dataReadState. Column names
 * and type names come from the attributes of two elements that come before a table's records, and
 * GetSchemaTable turns them into a cached schema that GetValue and GetDataTypeName consult. Every
 * field accessor reads attributes by position from the element the XmlReader currently sits on, so
 * the reader must stay on that element between calls.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;


namespace Lanlavik.Data.Xml
{
    public class XmlDataReader : IDataReader
    {
        /// <summary>
        /// The reader is used from wherever it stands, and Close or Dispose closes it.
        /// </summary>
        public XmlDataReader(XmlReader xmlReader)
        {
            this._xmlReader = xmlReader;
        }

        #region IDataReader Members

        /// <summary>
        /// Begin covers the declaration and the outer tables element, Table and EndTable mark a
        /// table's start and end, and End means the outer element closed or the input ran out.
        /// </summary>
        private enum DataReadState
        {
            Begin,
            Table,
            ColumnName,
            ColumnType,
            Record,
            EndTable,
            End
        }

        /// <summary>
        /// Null until PrepareSchemaTable runs for the current table; Read and NextResult set it
        /// back to null when they move past a table.
        /// </summary>
        private DataTable _schema = null;
        private DataReadState _dataReadState = DataReadState.Begin;
        private XmlReader _xmlReader = null;
        private string _currentTableName = null;

        public int RecordsAffected
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public bool IsClosed
        {
            get
            {
                return this._xmlReader.ReadState == ReadState.Closed;
            }
        }

        public bool NextResult()
        {
            // Begin and Table mean a table start whose records are not yet read, so a result set
            // is available. From Record or EndTable one more node is read and the method recurses:
            // a following table element yields true, the closing outer element or end of input
            // yields false, and another record just recurses again. ColumnName and ColumnType fall
            // to default and return false.
            switch (_dataReadState)
            {
                case DataReadState.Table:
                        return true;
                
                case DataReadState.Begin:
                    return true;

                case DataReadState.End:
                    return false;

                case DataReadState.Record:
                case DataReadState.EndTable:
                    this._schema = null;
                    this._dataReadState = ReadNode();
                    return NextResult();

                default:
                    return false;
            }

        }

        public void Close()
        {
            _xmlReader.Close();
        }

        public bool Read()
        {
            DataReadState newState;
            // On the first call, skip the declaration and outer tables element; the loop stops on
            // the first node that is not Begin, usually a table element, and that node is consumed
            // here.
            if (this._dataReadState == DataReadState.Begin)
            {
                do
                {
                    this._dataReadState = ReadNode();
                }
                while (this._dataReadState == DataReadState.Begin);
            }

            // Each call consumes at least this node. Column name and type nodes return false below
            // without changing _dataReadState, so GetSchemaTable should run first for a table: it
            // reads past those nodes and leaves the state at ColumnType, and the next Read then
            // lands on a record.
            newState = this.ReadNode();

            switch (newState)
            {
                case DataReadState.Table:
                    // A table start right after a record ends the current result set; the schema
                    // is dropped so the next table gets its own.
                    if (this._dataReadState == DataReadState.Record)
                    {
                        _schema = null;
                        return false;
                    }
                    else
                    {
                        this._dataReadState = DataReadState.Table;
                        DataReadState readState;

                        // Further table-start nodes are skipped; after them only a record is
                        // accepted on this path, and anything else, a column name node included,
                        // raises BadXmlFormatException.
                        do
                        {
                            readState = this.ReadNode();
                        }
                        while (readState == DataReadState.Table);

                        if (readState == DataReadState.Record)
                        {
                            this._dataReadState = DataReadState.Record;
                            return true;
                        }
                        else
                        {
                            throw new BadXmlFormatException();
                        }
                    }

                case DataReadState.Record:
                    // Records are accepted after a table start, the column elements or another
                    // record; after EndTable, as for an empty table, the record is treated as
                    // malformed.
                    if (this._dataReadState == DataReadState.Table ||
                        this._dataReadState == DataReadState.ColumnType ||
                        this._dataReadState == DataReadState.ColumnName ||
                        this._dataReadState == DataReadState.Record)
                    {
                        this._dataReadState = DataReadState.Record;
                        return true;
                    }
                    else
                    {
                        throw new BadXmlFormatException();
                    }

                // The table's closing element ends this result set, while _dataReadState stays
                // Record, so a later NextResult reads the node after it.
                case DataReadState.EndTable:
                    return false;

                case DataReadState.ColumnName:
                    return false;

                case DataReadState.ColumnType:
                    return false;

                case DataReadState.End:
                    return false;

                default:
                    return false;
            }
        }

        public int Depth
        {
            get
            {
                return this._xmlReader.Depth;
            }
        }

        /// <summary>
        /// Built once and cached until Read or NextResult meets the next TBL. GetValue and GetDataTypeName see no
        /// column types until this has run.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            if (this._schema == null)
            {
                this.PrepareSchemaTable();
            }
            return this._schema;
        }

        private void PrepareSchemaTable()
        {
            DataTable schemaTable = new DataTable("SchemaTable");
            DataRow dataRow = null;

            schemaTable.Columns.Add(new DataColumn(SchemaTableColumn.ColumnName, typeof(string)));
            schemaTable.Columns.Add(new DataColumn(SchemaTableColumn.DataType, typeof(Type)));
            schemaTable.Columns.Add(new DataColumn(SchemaTableColumn.ColumnOrdinal, typeof(int)));
            schemaTable.Locale = CultureInfo.InvariantCulture;

            // Walk forward to the column name element unless already on it; if the input ends
            // first, return with _schema still null, so GetSchemaTable returns null.
            if (this._dataReadState != DataReadState.ColumnName)
            {
                do
                {
                    this._dataReadState = ReadNode();
                    if (this._dataReadState == DataReadState.End)
                    {
                        return;
                    }
                }
                while (this._dataReadState != DataReadState.ColumnName);
            }

            // One schema row per column-name attribute: the attribute value is the column name and
            // its index is the ordinal, the same index the field accessors use on record
            // attributes.
            for (int i = 0; i < this._xmlReader.AttributeCount; i++)
            {
                dataRow = schemaTable.NewRow();
                if (dataRow != null && schemaTable != null)
                {
                    schemaTable.Rows.Add(dataRow);
                    dataRow[0] = this._xmlReader.GetAttribute(i);
                    dataRow[2] = i;
                }
            }

            // Advance to the column type element, whose attributes line up by index with the rows
            // just created.
            while (this._dataReadState != DataReadState.ColumnType)
            {
                this._dataReadState = ReadNode();
            }

            string propertyTypeName = null;

            for (int i = 0; i < this._xmlReader.AttributeCount; i++)
            {
                dataRow = schemaTable.Rows[i];

                if (dataRow != null)
                {
                    propertyTypeName = this._xmlReader.GetAttribute(i);

                    // Only the exact, case-sensitive name xml maps to SqlXml and any other
                    // non-empty name maps to string; an empty one leaves DataType as DBNull, which
                    // GetValue and GetDataTypeName treat as no type.
                    if (!string.IsNullOrEmpty(propertyTypeName))
                    {
                        if (string.Equals(propertyTypeName, "xml", StringComparison.Ordinal))
                        {
                            dataRow["DataType"] = typeof(SqlXml);
                        }
                        else
                        {
                            dataRow["DataType"] = typeof(string);
                        }
                    }
                }
            }
            this._schema = schemaTable;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false, so the XmlReader is closed only by an explicit Dispose or
        /// Close.
        /// </summary>
        ~XmlDataReader()
        {
            Dispose(false);
        }

        bool disposed;
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    this.Close();
                }
            }
            disposed = true;
        }

        /// <summary>
        /// Like the other typed getters, this parses the i-th attribute of the current element with
        /// XmlConvert, so values must use XML schema lexical forms, and text that does not parse
        /// throws.
        /// </summary>
        public int GetInt32(int i)
        {
            return XmlConvert.ToInt32(this._xmlReader.GetAttribute(i));
        }

        /// <summary>
        /// Return the value of the attribute specified by the name
        /// </summary>
        /// <param name="name">Attribute name</param>
        /// <returns>Value of the specified attribute</returns>
        public object this[string name]
        {
            // A missing attribute gives an XmlConvertibleString over null rather than null itself,
            // and the NULL marker is not checked here.
            get { return new XmlConvertibleString(this._xmlReader.GetAttribute(name)); }
        }

        object IDataRecord.this[int i]
        {
            get { return this.GetValue(i); }
        }

        public object GetValue(int i)
        {
            // The literal NULL, compared ordinally and so case-sensitively, marks a database null;
            // GetValue returns null for it, not DBNull.Value, while IsDBNull uses the same test.
            if (string.Equals(this._xmlReader.GetAttribute(i), "NULL", StringComparison.Ordinal))
            {
                return null;
            }
            else
            {
                // Without a prior GetSchemaTable call the type is unknown and every non-null value
                // comes back as XmlConvertibleString.
                Type type = this._schema != null ? this._schema.Rows[i]["DataType"] as Type : null;

                //type deserializer
                if (type != null)
                {
                    if (type == typeof(SqlXml))
                    {
                        // The attribute text is exposed as a new XmlTextReader, which the caller
                        // must close. A
                        // null XmlResolver keeps external references in that fragment from being
                        // resolved.
                        XmlTextReader xmlTextReader = new XmlTextReader(new StringReader(this._xmlReader.GetAttribute(i)));
                        xmlTextReader.XmlResolver = null;
                        return xmlTextReader;
                    }
                    else
                    {
                        return new XmlConvertibleString(this._xmlReader.GetAttribute(i));
                    }
                }
                else
                {
                    return new XmlConvertibleString(this._xmlReader.GetAttribute(i));
                }
            }
        }

        public bool IsDBNull(int i)
        {
            return string.Equals(this._xmlReader.GetAttribute(i), "NULL", StringComparison.Ordinal);
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException();
        }

        public byte GetByte(int i)
        {
            throw new NotSupportedException();
        }

        public Type GetFieldType(int i)
        {
            // Always string, whatever type the schema recorded.
            return typeof(string);
        }

        public decimal GetDecimal(int i)
        {
            return XmlConvert.ToDecimal(this._xmlReader.GetAttribute(i));
        }

        public int GetValues(object[] values)
        {
            throw new NotSupportedException();
        }

        public string GetName(int i)
        {
            // Moves onto the attribute to read its local name, then back to the element so later
            // index-based reads still see the record.
            this._xmlReader.MoveToAttribute(i);
            string name = this._xmlReader.LocalName;
            this._xmlReader.MoveToElement();
            return name;
        }

        public int FieldCount
        {
            get
            {
                return this._xmlReader.AttributeCount;
            }
        }

        public long GetInt64(int i)
        {
            return XmlConvert.ToInt64(this._xmlReader.GetAttribute(i));
        }

        public double GetDouble(int i)
        {
            return XmlConvert.ToDouble(this._xmlReader.GetAttribute(i));
        }

        public bool GetBoolean(int i)
        {
            return XmlConvert.ToBoolean(this._xmlReader.GetAttribute(i));
        }

        public Guid GetGuid(int i)
        {
            return XmlConvert.ToGuid(this._xmlReader.GetAttribute(i));
        }

        public DateTime GetDateTime(int i)
        {
            // Unspecified mode keeps the parsed value out of any local or UTC conversion.
            return XmlConvert.ToDateTime(this._xmlReader.GetAttribute(i), XmlDateTimeSerializationMode.Unspecified);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.Compare(System.String,System.String,System.Boolean,System.Globalization.CultureInfo)")]
        public int GetOrdinal(string name)
        {
            // Names match case-insensitively under the invariant culture, so the first attribute
            // in any casing wins; -1 comes back when none match, including on an element with no
            // attributes. The finally block returns the reader to the element even when a match
            // returns early.
            try
            {
                this._xmlReader.MoveToFirstAttribute();
                for (int i = 0; i < this._xmlReader.AttributeCount; i++)
                {
                    if (string.Compare(this._xmlReader.LocalName, name, true, CultureInfo.InvariantCulture) == 0)
                    {
                        return i;
                    }
                    this._xmlReader.MoveToNextAttribute();
                }
                return -1;
            }
            finally
            {
                this._xmlReader.MoveToElement();
            }
        }

        public string GetDataTypeName(int i)
        {
            Type type = null;
            if (this._schema != null)
            {
                type = this._schema.Rows[i]["DataType"] as Type;
                if (type != null)
                {
                    return type.FullName;
                }
            }
            // Fallback when no schema was built or the column had no type name.
            return typeof(string).FullName;
        }

        public float GetFloat(int i)
        {
            // Parsed as double and then narrowed, so precision is rounded and values beyond float
            // range become infinity.
            return (float)XmlConvert.ToDouble(this._xmlReader.GetAttribute(i));
        }

        public IDataReader GetData(int i)
        {
            throw new NotSupportedException();
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException();
        }

        public string GetString(int i)
        {
            // Raw attribute text with no NULL check, so a database null comes back as the literal
            // marker.
            return this._xmlReader.GetAttribute(i);
        }

        public char GetChar(int i)
        {
            return XmlConvert.ToChar(this._xmlReader.GetAttribute(i));
        }

        public short GetInt16(int i)
        {
            return XmlConvert.ToInt16(this._xmlReader.GetAttribute(i));
        }

        #endregion

        private DataReadState ReadNode()
        {
            // Each call consumes exactly one node. Any node type not listed, such as whitespace or
            // a comment, reaches the default case and throws unless the wrapped reader is set to
            // skip it.
            if (this._xmlReader.Read())
            {
                switch (this._xmlReader.NodeType)
                {
                    case XmlNodeType.Document:
                        return DataReadState.Begin;
                    case XmlNodeType.XmlDeclaration:
                        return DataReadState.Begin;

                    case XmlNodeType.Element:

                        // Element names come from XmlDataConst; the outer tables element counts as
                        // Begin, and an unknown element throws.
                        if (this._xmlReader.LocalName.Equals(XmlDataConst.EltTables))
                        {
                            return DataReadState.Begin;
                        }
                        else if (this._xmlReader.LocalName.Equals(XmlDataConst.EltColName))
                        {
                            return DataReadState.ColumnName;
                        }
                        else if (this._xmlReader.LocalName.Equals(XmlDataConst.EltColType))
                        {
                            return DataReadState.ColumnType;
                        }
                        else if (this._xmlReader.LocalName.Equals(XmlDataConst.EltTable))
                        {
                            this._currentTableName = this._xmlReader.GetAttribute("ID");
                            // A self-closing table element gives no end tag, so it is reported
                            // directly as EndTable; its ID attribute is kept in _currentTableName.
                            return this._xmlReader.IsEmptyElement ? DataReadState.EndTable : DataReadState.Table;
                        }
                        else if (this._xmlReader.LocalName.Equals(XmlDataConst.EltRecord))
                        {
                            return DataReadState.Record;
                        }
                        else
                        {
                            throw new BadXmlFormatException();
                        }

                    // Only table and tables end tags are accepted here, so column and record
                    // elements must be self-closing or their end tags throw.
                    case XmlNodeType.EndElement:
                        if (this._xmlReader.LocalName.Equals(XmlDataConst.EltTable))
                        {
                            return DataReadState.EndTable;
                        }
                        else if (this._xmlReader.LocalName.Equals(XmlDataConst.EltTables))
                        {
                            return DataReadState.End;
                        }
                        else
                        {
                            throw new BadXmlFormatException();
                        }

                    default:
                        throw new BadXmlFormatException();
                }
            }
            // Read returning false means the input is exhausted, which is reported like the
            // closing tables element.
            return DataReadState.End;
        }

    }
}
