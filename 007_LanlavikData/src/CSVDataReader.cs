using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Lanlavik.IO;

namespace Lanlavik.Data
{
    /// <summary>
    /// Lecture d'un fichier CSV (Comma separated values) via un data reader.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CSV")]
    public class CSVDataReader : IDataReader
    {
        #region Variables

        /// <summary>
        /// Valeur par défaut indiquant si la première ligne contient les noms de colonnes.
        /// </summary>
        protected const bool FirstLineIsColumnHeadersDefaultValue = false;

        /// <summary>
        /// FieldSeparator, TextFieldDelimitor, EscapeChar and SubstituteSpecialChars only pass
        /// through to this helper. ScanField also asks it to recognise escape sequences, so every
        /// parsing setting lives in one object.
        /// </summary>
        private DelimitedStringReader _delimitedStringReader = new DelimitedStringReader();
        /// <summary>
        /// Object delimitant les chaîne de caractère dans la source
        /// </summary>
        private DelimitedStringReader DelimitedStringReader
        {
            get { return _delimitedStringReader; }
        }

        /// <summary>
        /// Fields is null until the first Read. Each Read replaces it, and the Read that reaches
        /// the end of the source leaves it as an empty array.
        /// </summary>
        private string[] _fields;
        /// <summary>
        /// Données de la ligne de l'enregistrement courant.
        /// </summary>
        public string[] Fields
        {
            get { return _fields; }
            protected set { _fields = value; }
        }

        private TextReader _textReader;
        /// <summary>
        /// Objet  de la lecture du fichier texte.
        /// </summary>
        public TextReader TextReader
        {
            get { return _textReader; }
            protected set { _textReader = value; }
        }

        private bool _isClosed;
        private readonly CultureInfo _culture;
        private bool _firstLineIsColumnNames;

        /// <summary>
        /// Culture des données du fichiers
        /// </summary>
        public CultureInfo Culture { get { return _culture; } }

        /// <summary>
        /// Le sépérateur de champs
        /// </summary>
        public char FieldSeparator
        {
            get { return DelimitedStringReader.FieldSeparator; }
            set { DelimitedStringReader.FieldSeparator = value; }
        }

        /// <summary>
        /// Le délimiteur de champ text.
        /// </summary>
        public char TextFieldDelimitor
        {
            get { return DelimitedStringReader.TextFieldDelimitor; }
            set { DelimitedStringReader.TextFieldDelimitor = value; }
        }

        /// <summary>
        /// Escape character dans les champs générés via Microsoft Excel.
        /// </summary>
        public char? EscapeChar
        {
            get { return DelimitedStringReader.EscapeChar; }
            set { DelimitedStringReader.EscapeChar = value; }
        }

        /// <summary>
        /// Indique si on substitue les caractères spéciaux.
        /// Cas des caractère generateur par excel comme échapement des " (sous forme d'un double ", ou cas des caractère ascii comme retour chariot saisie en clavier)
        /// </summary>
        public bool SubstituteSpecialChars 
        { 
            get { return DelimitedStringReader.SubstituteSpecialChars; }
            set { DelimitedStringReader.SubstituteSpecialChars = value; }
        }
        
        /// <summary>
        /// Premiere ligne correspondant à la description des colonnes ?
        /// </summary>
        public bool FirstLineIsColumnNames
        {
            get { return _firstLineIsColumnNames; }
            set { _firstLineIsColumnNames = value; }
        }

        private Dictionary<string, int> _columnIndexsByName;

        /// <summary>
        /// Dictionnaire des index et name des colonnes
        /// </summary>
        protected Dictionary<string, int> ColumnIndexsByName
        {
            get { return _columnIndexsByName; }
            set { _columnIndexsByName = value; }
        }

        private string[] _columnNames;
        
        /// <summary>
        /// Le tableau des noms de colonnes.
        /// Cette propiété échoue si la première lecture de la file n'a pas été réalisée.
        /// </summary>
        public string[] ColumnNames
        {
            get
            {
                // If this is read before the first Read, it consumes the header line from the
                // TextReader. Read then sees _columnNames set and does not take that line again as
                // data. When FirstLineIsColumnNames is false this returns null.
                if (_columnNames == null && FirstLineIsColumnNames)
                {
                    ReadColumnNames();
                }

                return _columnNames;
            }
            protected set { _columnNames = value; }
        }
        
        #endregion Variables

        #region Constructeurs

        /// <summary>
        /// Both public constructors chain through here, so a null culture is rejected before any
        /// file is opened.
        /// </summary>
        private CSVDataReader(CultureInfo culture)
        {
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }

            _culture = culture;
        }

        /// <summary>
        /// Intialise une instance de CSVDataReader.
        /// </summary>
        /// <param name="textReader">TextReader contenant les données à lire.</param>
        /// <param name="culture">le culte deas données à lire.</param>
        public CSVDataReader(TextReader textReader, CultureInfo culture)
            : this(culture)
        {
            if (textReader == null)
            {
                throw new ArgumentNullException("textReader");
            }

            // The supplied reader is closed by Close and Dispose, so the caller cannot use it
            // after this reader is done.
            TextReader = textReader;
            _isClosed = false;
        }

        /// <summary>
        /// Intialise une instance de CSVDataReader.
        ///   Utilise l'encoding par default.
        /// </summary>
        /// <param name="filePath">FilePath Le chemin du fichier à lire.</param>
        /// <param name="culture">Le culte deas données à lire.</param>
        public CSVDataReader(string filePath, CultureInfo culture)
            : this(filePath, culture, Encoding.Default)
        {
        }

        /// <summary>
        /// Intialise une instance de CSVDataReader.
        /// </summary>
        /// <param name="filePath">FilePath Le chemin du fichier à lire.</param>
        /// <param name="culture">Le culte des données à lire.</param>
        /// <param name="encoding">L'encoding du fichier à lire.</param>
        public CSVDataReader(string filePath, CultureInfo culture, Encoding encoding)
            : this(culture)
        {
            if (String.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            // This reader opens the StreamReader and CloseInternalReaders closes it.
            TextReader = new StreamReader(filePath, encoding);
            _isClosed = false;
        }

        #endregion Constructeurs

        #region IDisposable

        /// <summary>
        /// Dispose les readers internes utilisés pour réataliser la lecture du fichier.
        /// </summary>
        /// <param name="disposing">True pour effectuer un dispose des managed resources, false sinon.</param>
        private void Dispose(bool disposing)
        {
            // Dispose only releases the TextReader and does not set IsClosed. Calling it twice is
            // harmless because the reader is null-checked.
            if (disposing)
            {
                CloseInternalReaders();
            }
        }

        /// <summary>
        /// Libère les readers internes.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion IDisposable

        #region Méthodes auxiliaires

        private void CheckReaderState()
        {
            if (IsClosed)
            {
                throw new InvalidOperationException("Reader is closed");
            }
        }

        /// <summary>
        /// Ferme les readers internes.
        /// </summary>
        private void CloseInternalReaders()
        {
            if (TextReader != null)
            {
                TextReader.Close();
            }

            // Setting the reader to null is how Read reports the end of data, since Read returns
            // TextReader != null.
            _textReader = null;
        }

        /// <summary>
        /// Lit les noms de colonnes.
        /// 
        /// Doit être invoqué depuis la méthode read() si la première ligne contien les noms de colonnes.
        /// </summary>
        protected virtual void ReadColumnNames()
        {
            // This takes one record: one physical line, plus continuation lines when a quoted
            // field spans lines. On an empty source the result is an empty array, so ColumnNames
            // becomes empty and is not read again.
            string[] headerColumns = ScanLine().ToArray();
            if (headerColumns == null)
            {
                return;
            }

            Dictionary<string, int> namesIndexes = new Dictionary<string, int>(headerColumns.Length);
            for (int i = 0; i < headerColumns.Length; i++)
            {
                string columnName = headerColumns[i];
                // convertion en UE CS-US
                string asciicolumnName = Encoding.ASCII.GetString(Encoding.GetEncoding(1251).GetBytes(columnName)).ToUpper(CultureInfo.CurrentCulture);
                // With duplicate keys the first column keeps the name. Later ones stay reachable
                // by ordinal only.
                if (!namesIndexes.ContainsKey(asciicolumnName))
                {
                    namesIndexes.Add(asciicolumnName, i);
                }
            }

            _columnIndexsByName = namesIndexes;
            _columnNames = headerColumns;
        }

        #endregion Méthodes auxiliaires

        #region IDataReader Members

        /// <summary>
        /// Fermer le dr et fermer aussi les lecteures.
        /// </summary>
        public void Close()
        {
            // Unlike Dispose, a second Close throws.
            if (IsClosed)
            {
                throw new InvalidOperationException("Reader is closed");
            }

            CloseInternalReaders();
            _isClosed = true;
        }

        /// <summary>
        /// Non implementé
        /// </summary>
        public int Depth { get { return 0; } }

        private DataTable _schemaTable;

        /// <summary>
        /// Retourne la structure de la table (nombre de colonnes & types des colonnes)
        /// sous forme de DataTable.
        /// </summary>
        /// <returns>DataTable represenatnt la structure de la table.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public DataTable GetSchemaTable()
        {
            // A schema can only be built from a header line. Without one there is nothing to name
            // the columns.
            if (FirstLineIsColumnNames)
            {
                if (_columnNames == null)
                {
                    throw new InvalidOperationException("A first Read must have been invocated");
                }
            }
            else
            {
                throw new NotSupportedException("The first line of the file must indicate the column names");
            }

            // The schema is built once and kept for the reader's lifetime. Every column is typed
            // String and allows null, matching GetFieldType.
            if (_schemaTable == null)
            {
                DataTable schema = new DataTable("SchemaTable");
                schema.Locale = Culture;
                schema.Columns.Add(new DataColumn("ColumnName", typeof(String)));
                schema.Columns.Add(new DataColumn("ColumnOrdinal", typeof(Int32)));
                schema.Columns.Add(new DataColumn("DataType", typeof(Type)));
                schema.Columns.Add(new DataColumn("AllowDBNull", typeof(Boolean)));
                for (int i = 0; i < _columnNames.Length; i++)
                {
                    schema.Rows.Add(_columnNames[i], i, typeof(String), true);
                }

                _schemaTable = schema;
            }

            return _schemaTable;
        }

        /// <summary>
        /// Indique si le fichier est fermé en lecture (lecture terminée).
        /// </summary>
        public bool IsClosed
        {
            get { return _isClosed; }
            protected set { _isClosed = value; }
        }

        /// <summary>
        /// NExtResult non implémenté
        /// </summary>
        /// <returns></returns>
        public bool NextResult()
        {
            return false;
        }

        /// <summary>
        /// Lit l'enregistrement suivant
        /// </summary>
        /// <returns>True si l'enregistrement existe, False si la fin du fichier a été atteinte.</returns>
        public virtual bool Read()
        {
            // This is checked on every Read because the properties can change between reads. With
            // equal characters ScanField could not tell a quote from a separator.
            if (FieldSeparator == TextFieldDelimitor)
            {
                throw new InvalidOperationException("Field separator and text field delimitor must be different");
            }

            CheckReaderState();
            if (TextReader != null)
            {
                // On récupère les noms de colonne à la première lecture afin de se ramener à un système de lecture ligne par ligne.
                if (_columnNames == null
                    && FirstLineIsColumnNames)
                {
                    // The header must be consumed before the first data line, or it would be
                    // returned as a record.
                    ReadColumnNames();
                }

                // ToArray runs the lazy ScanLine to completion, so the whole record, continuation
                // lines included, is consumed here. A blank line is a record with one empty field,
                // not the end. _currentLine is null only when ReadLine found nothing at the start
                // of the record.
                Fields = ScanLine().ToArray();

                // on détecte la fin de la lecture du fichier avec le currentline.
                if (_currentLine == null)
                {
                    CloseInternalReaders(); 
                }

                // The Read that meets the end returns false. Later calls also return false without
                // throwing, until Close.
                return TextReader != null;
            }

            return false;
        }

        /// <summary>
        /// Non implementé.
        /// </summary>
        public int RecordsAffected { get { return 0; } }

        /// <summary>
        /// Reads one field starting at _currentIndex and stops on the next separator or at the end
        /// of the line, leaving _currentIndex there. For the line a,"b""c",d the second field is
        /// b"c.
        /// </summary>
        private String ScanField()
        {
            String result = string.Empty;
            // At end of line the field is empty. This is how a trailing separator produces a last
            // empty field.
            if (_currentIndex == _currentLine.Length)
            {
                return result;
            }

            // Only a delimiter in first position opens a quoted field. A delimiter met later in an
            // unquoted field raises the FormatException below.
            bool inTextField = (_currentLine[_currentIndex] == TextFieldDelimitor);
            if (inTextField)
            {
                _currentIndex++;
            }

            //On est dans un champ texte --> on ignore les sépérateurs de champ
            while (inTextField
                    || ((_currentIndex < _currentLine.Length) && (_currentLine[_currentIndex] != FieldSeparator)))
            {
                // A line break inside a quoted field pulls in the next line and stores it as
                // Environment.NewLine, whatever line ending the source used. The index is set to
                // -1 because the increment at the end of the loop brings it back to 0.
                if (_currentIndex == _currentLine.Length)
                {
                    _currentLine = TextReader.ReadLine();
                    if (_currentLine == null)
                    {
                        // A quoted field still open at end of file is a format error, not a short
                        // record.
                        throw new FormatException("Unexpected end of file");
                    }

                    result += Environment.NewLine;
                    _currentIndex = -1;
                }
                else if (_currentLine[_currentIndex] == TextFieldDelimitor)
                { //Le premier filtre permet de vérifier que le délimiteur est attendu.
                    if (!inTextField)
                    {
                        throw new FormatException("Unexpected text field delimitor outside of text field.");
                    }
                    else if ((_currentIndex + 1 < _currentLine.Length) && (_currentLine[_currentIndex + 1] == TextFieldDelimitor))
                    {//Détection d'un délimiteur double signifiant un simple délimiteur
                        // This increment and the one at the end of the loop skip both delimiters
                        // of the pair, and one delimiter is stored.
                        _currentIndex++;
                        result = (result + TextFieldDelimitor.ToString());
                    }
                    else
                    {//S'il ne s'agit pas de délimiteurs doubles il  s'agit d'un délimiteur unique = fin de champ
                        // Once the field is closed the loop runs only until the next separator or
                        // the end of the line.
                        inTextField = false;
                    }
                }
                else
                {
                    // When the helper recognises an escape sequence here, it returns the character
                    // to store. The sequence is taken as two input characters: the increment below
                    // and the one at the end of the loop skip both.
                    char? escapeChar = _delimitedStringReader.ReadEscapeChar(_currentLine, _currentIndex);
                    if (escapeChar.HasValue)
                    {
                        //Ignore the escape char
                        _currentIndex++;
                        result = (result + escapeChar.Value.ToString());
                    }
                    else
                    {
                        result = (result + _currentLine[_currentIndex].ToString());
                    }
                }
                _currentIndex++;
            }

            return result;
        }

        private string _currentLine;
        private Int32 _currentIndex;

        private IEnumerable<String> ScanLine()
        {
            // The iterator is lazy, so nothing is read until it is enumerated, and then ReadLine
            // runs once per record.
            _currentLine = TextReader.ReadLine();
            _currentIndex = 0;
            while (_currentLine != null
                    && _currentIndex <= _currentLine.Length)
            {
                yield return ScanField();
                if (_currentIndex < _currentLine.Length && _currentLine[_currentIndex] != FieldSeparator)
                {
                    throw new FormatException(
                        String.Format("Expected end of line or FieldSeparator '{0}', found {1} instead", FieldSeparator, _currentLine[_currentIndex]));
                }

                // Steps over the separator. The loop's <= lets a trailing separator yield one more
                // empty field. For "a,b" (length 3) the index ends at 4 and two fields come out.
                // For "a," (length 2) it reaches 2, which still passes, so the fields are "a" and
                // "".
                _currentIndex++;
            }
        }

        #endregion IDataReader Members

        #region IDataRecord Members

        /// <summary>
        /// Retourne le nombre de colonnes du record.
        /// </summary>
        public int FieldCount
        {
            get
            {
                CheckReaderState();
                // Fields is null before the first Read and empty after the end has been reached.
                return Fields.Length;
            }
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement comme une String.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The string value.</returns>
        public String GetField(int i)
        {
            CheckReaderState();
            if ((i >= this.Fields.Length))
            {
                throw new ArgumentOutOfRangeException("i", "There is no field at position " + i);
            }

            return Fields[i];
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement comme une String.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The string value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public String GetField(String name)
        {
            int index = GetOrdinal(name);
            return Fields[index];
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement tel un boolean.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>Boolean value</returns>
        public bool GetBoolean(int i)
        {
            String value = GetField(i);
            if (!string.IsNullOrEmpty(value))
            {
                // Only "true", "false" (any case), "1" and "0" are accepted. Spaces are not
                // trimmed, so " 1" throws, as does an empty field.
                if (value.Equals(Boolean.TrueString, StringComparison.OrdinalIgnoreCase) || value.Equals("1", StringComparison.Ordinal))
                {
                    return true;
                }
                else if (value.Equals(Boolean.FalseString, StringComparison.OrdinalIgnoreCase) || value.Equals("0", StringComparison.Ordinal))
                {
                    return false;
                }
            }

            throw new FormatException("Field value does not represent a boolean value");
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement tel un boolean.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>Boolean value</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public Boolean GetBoolean(String name)
        {
            int index = GetOrdinal(name);
            return GetBoolean(index);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement tel un byte.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>Byte value</returns>
        public Byte GetByte(int i)
        {
            // The numeric getters parse with Culture, not the current thread culture.
            return Byte.Parse(GetField(i), Culture);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement tel un byte.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The byte value.</returns>
        public Byte GetByte(String name)
        {
            int index = GetOrdinal(name);
            return GetByte(index);
        }

        /// <summary>
        /// Lit une partie des octets du champ.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <param name="fieldOffset">Index des données à partir duquel débute la lecture.</param>
        /// <param name="buffer">Array contenant les octets lus.</param>
        /// <param name="bufferoffset">Index contenant le premier octet à lire accédé en écriture.</param>
        /// <param name="length">A Long conteant le nombre d'octet à lire.</param>
        /// <returns></returns>
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            String value = GetField(i);
            // Bytes are the ASCII encoding of the text, so non-ASCII characters come out as '?'.
            // The count is clamped to what remains. For "hello" with offset 3 and length 10, 2
            // bytes are copied and 2 is returned. An offset at or past the end returns 0.
            byte[] source = Encoding.ASCII.GetBytes(value);
            if (fieldOffset >= source.Length)
                return 0;
            length = (fieldOffset + length <= source.Length ? length : source.Length - (int)fieldOffset);
            Array.Copy(source, fieldOffset, buffer, bufferoffset, length);
            return length;

        }

        /// <summary>
        /// Lit une partie des octets du champ.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <param name="fieldOffset">Index des données à partir duquel débute la lecture.</param>
        /// <param name="buffer">Array contenant les octets lus.</param>
        /// <param name="bufferOffset">Index contenant le premier octet à lire accédé en écriture.</param>
        /// <param name="length">A Long conteant le nombre d'octet à lire.</param>
        /// <returns></returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public long GetBytes(String name, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            int index = GetOrdinal(name);
            return GetBytes(index, fieldOffset, buffer, bufferOffset, length);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement tel un char.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The char value.</returns>
        public char GetChar(int i)
        {
            return Char.Parse(GetField(i));
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement tel un char.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The char value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public char GetChar(string name)
        {
            int index = GetOrdinal(name);
            return GetChar(index);
        }

        /// <summary>
        /// Lire une partie du champ.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <param name="fieldoffset"></param>
        /// <param name="buffer"></param>
        /// <param name="bufferoffset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            char[] source = GetField(i).ToCharArray();
            if (fieldoffset >= source.Length)
                return 0;
            // The same clamp as GetBytes, counted in characters. For "hello" with offset 1 and
            // length 2, "el" is copied and 2 is returned.
            length = (fieldoffset + length <= source.Length ? length : source.Length - (int)fieldoffset);
            Array.Copy(source, fieldoffset, buffer, bufferoffset, length);
            return length;
        }

        /// <summary>
        /// Lire une partie du champ.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <param name="fieldoffset"></param>
        /// <param name="buffer"></param>
        /// <param name="bufferoffset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public long GetChars(String name, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            int index = GetOrdinal(name);
            return GetChars(index, fieldoffset, buffer, bufferoffset, length);
        }

        /// <summary>
        /// Non implementé.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns></returns>
        public IDataReader GetData(int i)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Non implementé.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns></returns>
        public string GetDataTypeName(int i)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de DateTime.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The DateTime value.</returns>
        public DateTime GetDateTime(int i)
        {
            // Day and month order and the separators follow Culture.
            return DateTime.Parse(GetField(i), Culture);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de DateTime.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The DateTime value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public DateTime GetDateTime(string name)
        {
            int index = GetOrdinal(name);
            return GetDateTime(index);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de decimal.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The decimal value.</returns>
        public decimal GetDecimal(int i)
        {
            // The decimal separator comes from Culture. Under fr-FR "1,5" gives 1.5, while under
            // en-US the comma is taken as a group separator and gives 15.
            return Decimal.Parse(GetField(i), Culture);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de decimal.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The decimal value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public decimal GetDecimal(string name)
        {
            int index = GetOrdinal(name);
            return GetDecimal(index);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Double.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The Double value.</returns>
        public double GetDouble(int i)
        {
            return Double.Parse(GetField(i), Culture);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Double.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The Double value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public double GetDouble(string name)
        {
            int index = GetOrdinal(name);
            return GetDouble(index);
        }

        /// <summary>
        /// Retourne le type d'un champ.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>Typeof(string)</returns>
        public Type GetFieldType(int i)
        {
            // Every field is text whatever its content, consistent with the schema table.
            return typeof(string);
        }

        /// <summary>
        /// Retourne le type d'un champ.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>Typeof(string)</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public Type GetFieldType(String name)
        {
            return typeof(string);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Float.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The Float value.</returns>
        public float GetFloat(int i)
        {
            return Single.Parse(GetField(i), Culture);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Float.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The Float value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "float")]
        public float GetFloat(string name)
        {
            int index = GetOrdinal(name);
            return GetFloat(index);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Guid.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The Guid value.</returns>
        public Guid GetGuid(int i)
        {
            // Guid parsing does not depend on Culture.
            return new Guid(GetField(i));
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Guid.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The Guid value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public Guid GetGuid(String name)
        {
            int index = GetOrdinal(name);
            return GetGuid(index);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Int16.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The Int16 value.</returns>
        public short GetInt16(int i)
        {
            return Int16.Parse(GetField(i), Culture);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Int16.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The Int16 value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public Int16 GetInt16(string name)
        {
            int index = GetOrdinal(name);
            return GetInt16(index);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Int32.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The int value.</returns>
        public int GetInt32(int i)
        {
            return Int32.Parse(GetField(i), Culture);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Int32.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The int value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public int GetInt32(string name)
        {
            int index = GetOrdinal(name);
            return GetInt32(index);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Int64.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The Int64 value.</returns>
        public Int64 GetInt64(int i)
        {
            return Int64.Parse(GetField(i), Culture);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de Int64.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The Int64 value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public Int64 GetInt64(string name)
        {
            int index = GetOrdinal(name);
            return GetInt64(index);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme de nom de colonne.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The column name value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public string GetName(int i)
        {
            // Names exist only when the first line is a header, and only after it has been read.
            if (i < 0)
            {
                throw new ArgumentException("Invalid column index", "i");
            }

            if (FirstLineIsColumnNames)
            {
                if (_columnNames == null)
                {
                    throw new InvalidOperationException("A first Read must have been invocated");
                }

                if (i >= _columnNames.Length)
                {
                    throw new ArgumentException("The column with index " + i + " does not exists");
                }
                return _columnNames[i];
            }

            throw new NotSupportedException("The first line of the file must indicate the column names");
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme d'index de colonne.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The index</returns>
        public int GetOrdinal(string name)
        {
            // An empty name is rejected with the same exception as null.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // convertion en UE CS-US
            string asciiname = Encoding.ASCII.GetString(Encoding.GetEncoding(1251).GetBytes(name)).ToUpper(CultureInfo.CurrentCulture);
            if (FirstLineIsColumnNames)
            {
                if (_columnIndexsByName == null)
                {
                    throw new InvalidOperationException("A first Read must have been invocated");
                }

                if (!_columnIndexsByName.ContainsKey(asciiname))
                {
                    throw new ArgumentException("The column '" + name + "' does not exists");
                }
                return _columnIndexsByName[asciiname];
            }

            throw new NotSupportedException("The first line of the file must indicate the column names");
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme String.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The String value.</returns>
        public string GetString(int i)
        {
            return GetField(i);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme String.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The String value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public string GetString(string name)
        {
            int index = GetOrdinal(name);
            return GetString(index);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme d'object.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The object value.</returns>
        public object GetValue(int i)
        {
            // This returns the raw string and never DBNull.Value, even for an empty field.
            // IsDBNull is the only null test this reader offers.
            return GetField(i);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme d'object.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The object value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public object GetValue(string name)
        {
            int index = GetOrdinal(name);
            return GetValue(index);
        }

        /// <summary>
        /// Non implementé.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public int GetValues(object[] values)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Vérifie si un caht est vide.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>True si le champ est vide.</returns>
        public bool IsDBNull(int i)
        {
            // An empty field and a quoted empty field ("") both count as null.
            return String.IsNullOrEmpty(GetField(i));
        }

        /// <summary>
        /// Vérifie si un caht est vide.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>True si le champ est vide.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public bool IsDBNull(String name)
        {
            int index = GetOrdinal(name);
            return IsDBNull(index);
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme d'object.
        /// </summary>
        /// <param name="name">Le nom de la colonne.</param>
        /// <returns>The object value.</returns>
        /// <remarks>The first Read() must have been invocated to initialize the column names.</remarks>
        public object this[String name]
        {
            get { return GetValue(name); }
        }

        /// <summary>
        /// Retourne la valeur d'un champ d'un enregistrement sous forme d'object.
        /// </summary>
        /// <param name="i">L'index de la colonne dans l'enregistrement.</param>
        /// <returns>The object value.</returns>
        public object this[int i]
        {
            get { return GetValue(i); }
        }

        #endregion IDataRecord Members
    }
}
