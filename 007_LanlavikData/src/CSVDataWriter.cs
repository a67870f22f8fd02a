using System;
using System.Data;
using System.IO;
using System.Globalization;
using System.Text;

namespace Lanlavik.Data
{
    /// <summary>
    /// Implements the <see cref="IDataWriter"/> allowing to write entries in a
    /// character separated value file
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CSV")]
    public class CSVDataWriter : IDataWriter, IDisposable
    {                
        /// <summary>
        /// Stores the text iwriter instance
        /// </summary>
        private TextWriter _textWriter;

        /// <summary>
        /// Indicates whether the writer is definitively closed
        /// </summary>
        private bool _isClosed;

        /// <summary>
        /// Stores the column names written at column headers and used
        /// to check writting consitency
        /// </summary>
        private string[] _columnNames;

        /// <summary>
        /// Stores the value indicating the character used to separate fields in lines
        /// </summary>
        private Char _fieldSeparator;

        // Indicates if the headers are yet written into file

        /// <summary>
        /// Indicates if the needed column headers have already been writtent
        /// </summary>
        private bool _isHeadersWritten;

        /// <summary>
        /// Both the file-path and the TextWriter constructors apply this separator.
        /// </summary>
        private const char FieldSeparatorDefaultValue = '\t';
        private readonly string _path;
        private char _textFieldDelimitor;
        private readonly CultureInfo _culture;
        /// <summary>
        /// This is true only for the file-path constructors. A TextWriter passed in by the caller
        /// is never flushed or closed by this class.
        /// </summary>
        private readonly bool _isTextWriterOwner;
        #region IDataWriter Overrides
        public string[] ColumnNames
        {
            get { return _columnNames; }
            set { _columnNames = value; }
        }

        public TextWriter TextWriter
        {
            get { return _textWriter; }
            private set { _textWriter = value; }
        }

        public bool IsClosed
        {
            get { return _isClosed; }
        }
        
        public char FieldSeparator
        {
            get { return _fieldSeparator; }
            set { _fieldSeparator = value; }
        }
        
        public bool IsHeadersWritten
        {
            get { return _isHeadersWritten; }
        }
        
        public string Path
        {
            get { return _path; }
        }                

        public char TextFieldDelimitor
        {
            get { return _textFieldDelimitor; }
            set { _textFieldDelimitor = value; }
        }

        public CultureInfo Culture
        {
            get { return _culture; }
        }
        #endregion

        /// <summary>
        /// This is read only when TextFieldDelimitor is not '\0', and it decides whether fields are
        /// wrapped in the delimiter.
        /// </summary>
        public TextFieldDelimitorWritingCondition TextFieldDelimitorCondition { get; set; }

        #region IDispose Member

        /// <remarks>This class implement the IDisposable interface correctly.</remarks>
        public void Dispose()
        {
            //This method should not be virtual.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This Dispose method should be called by the object user instead of the Dispose 
        /// with no parameter.
        /// </summary>
        /// <param name="disposing">
        /// May be one of the following : 
        /// true (when called by Dispose method) to release managed and unmanaged resources.
        /// false (when called by Finalizer) To releaseonly unmanaged ressources.
        /// </param>
        private void Dispose(bool disposing)
        {
            //disposing parameter is true if the Dispose method was explicitly called.
            //If true : 
            //   It's safe to access any other objects from this class (interface)
            //If false :
            //   It's not safe to access other objects from this class, since they 
            //may have already been released by previous GC. (For example : same Dispose 
            //pattern implemented on any class)
            if (!disposing)
            {
                //This call is in the Finalizer, so we don't release any managed objects.
                return;
            }
            // This runs only from Dispose(). The finalizer path returns early, so it never touches
            // the managed TextWriter. Dispose does not set IsClosed.
            CloseWriters();
        }

        #endregion

        #region Ctors

        /// <summary>
        /// Accessory destructor
        /// </summary>
        ~CSVDataWriter()
        {
            //This call comes from the finalizer (destructor) = Not disposing.
            Dispose(false);
        }

        #region IDataWriter Overrides

        public void Append(IDataRecord record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }
            // Each field is written with the writer's culture; a null (DBNull) field stays empty.
            string[] datas = new string[record.FieldCount];
            for (int i = 0; i < datas.Length; i++)
            {
                datas[i] = record.IsDBNull(i) ? null : Convert.ToString(record.GetValue(i), _culture);
            }
            Write(datas);
        }

        #region IDataWriter Methods

        public void Close()
        {
            // A second Close throws. Dispose after Close is allowed because it skips this check.
            if (_isClosed)
            {
                throw new InvalidOperationException("writer is already closed");
            }

            CloseWriters();
            _isClosed = true;
        }

        private void CloseWriters()
        {
            if (_isTextWriterOwner)
            {
                if (TextWriter != null)
                {
                    TextWriter.Flush();
                    TextWriter.Close();
                }
            }
            // The reference is dropped whether or not it is owned. A caller-supplied writer stays
            // open for its owner.
            _textWriter = null;
        }

        #endregion

        public void SetSchemaTable(DataTable schemaTable)
        {
            if (schemaTable == null)
            {
                throw new ArgumentNullException("schemaTable");
            }
            // The column names given to the constructor are kept. Otherwise they come from a
            // standard schema table (one row per column) or, as CSVDataReader gives them, from
            // the table's own columns.
            if (_columnNames == null)
            {
                DataColumn nameColumn = schemaTable.Columns[System.Data.Common.SchemaTableColumn.ColumnName];
                _columnNames = new string[nameColumn != null ? schemaTable.Rows.Count : schemaTable.Columns.Count];
                for (int i = 0; i < _columnNames.Length; i++)
                {
                    _columnNames[i] = nameColumn != null ? Convert.ToString(schemaTable.Rows[i][nameColumn], _culture) : schemaTable.Columns[i].ColumnName;
                }
            }
        }

        private CSVDataWriter(CultureInfo culture, bool isTextWriterOwner)
        {
            // This check runs before any other constructor body, so a null culture throws before
            // the file is opened.
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }
            _isTextWriterOwner = isTextWriterOwner;
            _culture = culture;
        }

        /// <summary>
        /// Constructs a <see cref="CSVDataWriter"/> with no 
        /// columnnames specification and overwrites file if it already exists
        /// </summary>
        /// <param name="filePath">The absolute or relative file path</param>
        /// <param name="culture">The Culture used for literal translation</param>
        public CSVDataWriter(string filePath, CultureInfo culture)
            : this(filePath, culture, Encoding.Default, false)
        {
        }

        /// <summary>
        /// Constructs a <see cref="CSVDataWriter"/> with no 
        /// columnnames specification
        /// </summary>
        /// <param name="filePath">The absolute or relative file path</param>
        /// <param name="culture">CulEncoding used for file writer</param>
        /// <param name="append">True for append, false for overwrite</param>
        public CSVDataWriter(string filePath, CultureInfo culture, Encoding encoding, bool append)

            : this(culture, true)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }
            #region Manage append = true and header existing : DoNotWriterHeader
            // Headers count as already written only when appending to a file that already exists.
            // A new file, or overwrite mode, gets the header line on the first Write. Both sides
            // of & are always evaluated.
            if (File.Exists(filePath) & append)
            {
                _isHeadersWritten = true;
            }
            else
            {
                _isHeadersWritten = false;
            }
            #endregion



            // The file is created, or truncated when append is false, here at construction time,
            // before anything is written.
            TextWriter = new StreamWriter(filePath, append, encoding);
            _path = filePath;
            _isClosed = false;
            FieldSeparator = FieldSeparatorDefaultValue;
        }

        /// <summary>
        /// Constructs a <see cref="CSVDataWriter"/> specifying the 
        /// column names
        /// </summary>
        /// <param name="filePath">The absolute or relative file path</param>
        /// <param name="columnNames">The column names to write</param>
        public CSVDataWriter(string filePath, string[] columnNames,
                             CultureInfo culture)
            : this(filePath, columnNames, culture, Encoding.Default)
        {
        }
        public CSVDataWriter(string filePath, string[] columnNames,
                             CultureInfo culture, bool append)
            : this(filePath, columnNames, culture, Encoding.Default, append)
        {
        }

        /// <summary>
        /// Constructs a <see cref="CSVDataWriter"/> specifying the 
        /// column names
        /// </summary>
        /// <param name="filePath">The absolute or relative file path</param>
        /// <param name="columnNames">The column names to write</param>
        public CSVDataWriter(string filePath, string[] columnNames,
                             CultureInfo culture, Encoding encoding)
            : this(filePath, columnNames, culture, encoding, false)
        {
        }


        /// <summary>
        /// Constructs a <see cref="CSVDataWriter"/> specifying the 
        /// column names
        /// </summary>
        /// <param name="filePath">The absolute or relative file path</param>
        /// <param name="columnNames">The column names to write</param>
        /// <param name="append">True for append, false for overwrite</param>
        public CSVDataWriter(string filePath, string[] columnNames,
                             CultureInfo culture, Encoding encoding, bool append)
            : this(filePath, culture, encoding, append)
        {
            _columnNames = columnNames;
        }

        /// <summary>
        /// Constructs a <see cref="CSVDataWriter"/> with no 
        /// columnnames specification
        /// </summary>
        /// <param name="filePath">The StreamWriter to write into</param>
        /// <param name="culture">The Culture to write literal translation</param>
        public CSVDataWriter(TextWriter textWriter, CultureInfo culture)
            : this(textWriter, culture, false)
        {

        }


        public CSVDataWriter(TextWriter textWriter, CultureInfo culture, bool append)
            : this(culture, false)
        {
            TextWriter = textWriter;
            // With a caller's writer the file state is unknown, so the append flag alone decides
            // whether the header is skipped.
            _isHeadersWritten = append;
            _isClosed = false;
            FieldSeparator = FieldSeparatorDefaultValue;
        }

        /// <summary>
        /// Constructs a <see cref="CSVDataWriter"/> specifying the 
        /// column names
        /// </summary>
        /// <param name="filePath">The StreamWriter to write to</param>
        /// <param name="columnNames">The column names to write</param>
        public CSVDataWriter(TextWriter textWriter, string[] columnNames, CultureInfo culture)
            : this(textWriter, columnNames, culture, false)
        {
        }
        /// <summary>
        /// Constructs a <see cref="CSVDataWriter"/> specifying the 
        /// column names
        /// </summary>
        /// <param name="filePath">The StreamWriter to write to</param>
        /// <param name="columnNames">The column names to write</param>
        /// <param name="append">True for append, false for overwrite</param>
        public CSVDataWriter(TextWriter textWriter, string[] columnNames,
                             CultureInfo culture, bool append)
            : this(textWriter, culture, append)
        {
            _columnNames = columnNames;
        }

        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// Write the passed datas to the text line
        /// </summary>
        /// <param name="datas">string[] the strings to write</param>
        public void Write(string[] datas)
        {
            // Once Close or Dispose has cleared the writer, Write returns without writing or
            // throwing.
            if (TextWriter != null)
            {
                CheckWriterState();
                // The checks run before the header is written, so a mismatched row throws without
                // leaving a header line behind.
                CheckConsistency(datas);

                // The header is written once, on the first Write, even when datas is null. A null
                // datas writes nothing else.
                if (IsHeadersWritten == false && ColumnNames != null)
                {
                    WriteColumnNames();
                }

                if (datas != null)
                {
                    WriteFields(datas);
                }
            }
        }

        /// <summary>
        /// Corresponding, must be called at begining of each call for Write process
        /// </summary>
        private void CheckWriterState()
        {
            if (IsClosed)
            {
                throw new InvalidOperationException("Writer is closed");
            }
        }

        /// <summary>
        /// Corresponding, must be called at begining of each call for Write process
        /// </summary>
        /// <param name="datas"></param>
        private void CheckConsistency(string[] datas)
        {
            if (datas != null && ColumnNames != null)
            {
                // The length check applies only when both arrays are known. Without ColumnNames,
                // rows of any length are accepted.
                if (datas.Length != ColumnNames.Length)
                {
                    throw new InvalidOperationException(
                        "CSVWriter.Write : Number of colummns and number of fields are different.");
                }
            }
        }

        /// <summary>
        /// Write the column headres 
        /// </summary>
        private void WriteColumnNames()
        {
            var fields = new StringBuilder();
            foreach (string ns in ColumnNames)
            {
                fields.Append(ns);
                fields.Append(FieldSeparator);
            }

            // Remove the last character as it is alway the last separator
            fields = fields.Remove(fields.Length - 1, 1);
            TextWriter.WriteLine(fields);
            _isHeadersWritten = true;
        }

        /// <summary>
        /// Write the fields for a given line
        /// </summary>
        /// <param name="datas">Datas</param>
        /// <see cref="Write(String[] datas)"/>
        private void WriteFields(string[] datas)
        {
            // Each field is followed by a separator, and the trailing one is removed. For example,
            // ["a", null, "b"] with a tab separator gives "a\t\tb".
            var line = new StringBuilder();

            foreach (string s in datas)
            {
                WriteField(s, line);
            }

            line = line.Remove(line.Length - 1, 1);
            TextWriter.WriteLine(line);
        }

        /// <summary>
        /// Write a single field to the current line
        /// </summary>
        /// <param name="data">Data to write</param>
        /// <param name="line">Current line strinbuilder</param>
        private void WriteField(string data, StringBuilder line)
        {
            // A null field writes nothing, which leaves an empty cell between separators.
            if (data != null)
            {
                AppendField(data, line);
            }

            // Separator is added after each Field
            line.Append(FieldSeparator);
        }

        private void AppendField(string data, StringBuilder line)
        {
            bool containsSpecialChar = false;

            // Escaping comes before the wrapping decision because whether a field is ambiguous is
            // only known after scanning it.
            StringBuilder output = Escape(data, out containsSpecialChar);

            bool requiresFieldDelimitor = IsRequiredTextFieldDelimitor(containsSpecialChar);

            if (requiresFieldDelimitor)
            {
                line.Append(TextFieldDelimitor);
            }

            line.Append(output);

            if (requiresFieldDelimitor)
            {
                line.Append(TextFieldDelimitor);
            }
        }

        private StringBuilder Escape(string input, out bool containsSpecialChar)
        {
            var output = new StringBuilder(input.Length);
            containsSpecialChar = false;

            for (int i = 0; i < input.Length; i++)
            {
                // Separators and line breaks are kept as they are, and only the delimiter is
                // doubled. With delimiter '"', a"b becomes a""b, written as "a""b" when wrapping
                // applies. The separator is tested first, so a delimiter equal to the separator is
                // not doubled.
                if (input[i] == FieldSeparator)
                {
                    containsSpecialChar = true;
                }
                else if (input[i] == TextFieldDelimitor)
                {
                    containsSpecialChar = true;
                    output.Append(TextFieldDelimitor);
                }
                else if (input[i] == '\r' || input[i] == '\n')
                {
                    containsSpecialChar = true;
                }

                output.Append(input[i]);
            }
            return output;
        }

        private bool IsRequiredTextFieldDelimitor(bool containsSpecialChar)
        {
            // '\0' means there is no delimiter, so fields are never wrapped, whatever the
            // condition.
            if (TextFieldDelimitor == '\0')
            {
                return false;
            }

            switch (TextFieldDelimitorCondition)
            {
                case TextFieldDelimitorWritingCondition.Always:
                    return true;
                case TextFieldDelimitorWritingCondition.OnlyAmbigous:
                    return containsSpecialChar;
            }

            // Any condition other than Always and OnlyAmbigous writes fields unwrapped.
            return false;
        }
        #endregion
    }
}
