/*
 * Builds a binary licence from a text description, one line at a time. ToStream reads lines of the
 * form 'BEGIN <kind>', 'END' and '<name> : <type> = <value>'. Each BEGIN opens a block under the
 * current block, or under a LicenceWriter at top level, and each END disposes that block while a
 * stack restores the enclosing one. Value lines are split on spaces by a small state machine and
 * handed to WriteValue, which converts the text to the named type and writes it into the current
 * block. SignedData and CryptedData blocks get their own block classes, built with bytes from
 * getPrivateKey and getKey.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;

namespace Lanlavik.Progiciel.Data.Licence
{
    class TextLicenceWriter : BinaryBlockWriter
    {
        /// <summary>
        /// Whole text given to the constructor; it is parsed only when ToStream runs.
        /// </summary>
        private readonly string _textLicence;
        /// <summary>
        /// Innermost open block, or null at top level; every value is written here.
        /// </summary>
        private IO.BinaryBlock.BinaryBlock _currentBloc;
        /// <summary>
        /// Set by ToStream to its LicenceWriter, which becomes the parent of top-level blocks.
        /// </summary>
        BinaryBlockWriter currentWriter = null;

        /// <summary>
        /// States of the per-line value parser in ToStream.
        /// </summary>
        enum SyntaxElement
        {
            Error,   // On a une erreur de syntaxe : type sans nom par exemple
            Name,    // On est en train de lire le nom d'une propriété
            Type,    // On est en train de lire le type d'une propriété
            Value    // On est en train de lire la valeur d'une propriété
        }

        internal TextLicenceWriter(string textLicence)
        {
            _textLicence = textLicence;
        }

        /// <summary>
        /// Parent for a block being opened: the enclosing block, or the LicenceWriter when none is
        /// open. In the BEGIN branch it is evaluated in the constructor arguments, before
        /// _currentBloc is replaced.
        /// </summary>
        private IWriter getParent()
        {
            if (_currentBloc == null)
            {
                return currentWriter;
            }
            else
            {
                return _currentBloc;
            }
        }

        internal Stream ToStream()
        {
            LicenceWriter writer = new LicenceWriter();
            currentWriter = writer;
            Stack<IO.BinaryBlock.BinaryBlock> blockStack = new Stack<IO.BinaryBlock.BinaryBlock>();

            StringReader stringReader = new StringReader(_textLicence);
            List<string> lines = getLines(stringReader);
            foreach (string line in lines)
            {
                // On enlève les espaces, la tabulation et le carriage return
                string sansWhiteSpace = line.Trim();
                // Comment lines are dropped; the check runs after Trim, so indented comments are
                // skipped too.
                if (sansWhiteSpace.StartsWith("//", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
    
                if (sansWhiteSpace.StartsWith("BEGIN ", StringComparison.OrdinalIgnoreCase))
                {
                    // The enclosing block, null for a top-level one, is saved so that END can
                    // bring it back.
                    blockStack.Push(_currentBloc);
                    // The second space-separated word must be a BinaryBlockKind member name,
                    // matched case-sensitively. An unknown name makes Enum.Parse throw
                    // ArgumentException, and two spaces after BEGIN leave an empty word that fails
                    // the same way.
                    BinaryBlockKind nouveau = (BinaryBlockKind) Enum.Parse(typeof(BinaryBlockKind), sansWhiteSpace.Split(' ')[1]);
                    if (nouveau == BinaryBlockKind.SignedData)
                    {
                        _currentBloc = new SignedBinaryBlock(getParent(), getPrivateKey());
                    }
                    else if (nouveau == BinaryBlockKind.CryptedData)
                    {
                        _currentBloc = new CryptedBinaryBlock(getParent(), getKey());
                    }
                    else
                    {
                        _currentBloc = new IO.BinaryBlock.BinaryBlock(getParent(), nouveau);
                    }
                }
                else if (sansWhiteSpace.Equals("END", StringComparison.OrdinalIgnoreCase))
                {
                    // The block is disposed before the enclosing one becomes current. An END with
                    // no open block finds _currentBloc null and throws NullReferenceException.
                    _currentBloc.Dispose();
                    _currentBloc = blockStack.Pop();
                }
                else // types primitifs
                {
                    // En supposant que la syntaxe soit correcte :  <nom> : <type> = <valeur> 
                    string[] partsOfLine = sansWhiteSpace.Split(' ');
                    // Pieces are appended with nothing between them, so spaces inside a name, type
                    // or value vanish: 'code : String = a b' writes 'ab'.
                    string valueName = "";
                    string valueType = "";
                    string value = "";
                    // Example: 'n : Int32 = 5' gives name 'n', type 'Int32' and value '5'. 'Int32
                    // = 5' has no colon, so at '=' the collected name becomes the type. The name
                    // itself is never written.
                    SyntaxElement state = SyntaxElement.Name;
                    foreach (string part in partsOfLine)
                    {
                        if (state == SyntaxElement.Name && string.Equals(part, "=", StringComparison.Ordinal)) // on reçoit un = juste après le nom
                        {
                            valueType = valueName;
                            valueName = "";
                            state = SyntaxElement.Value;
                        }
                        else if (state == SyntaxElement.Name && !string.Equals(part, ":", StringComparison.Ordinal)) // Il faut continuer à récupérer le nom
                        {
                                valueName += part;
                        }
                        else if (state == SyntaxElement.Name && string.Equals(part, ":", StringComparison.Ordinal)) // Fin du nom, on va récupérer
                                                                                                                   // le type
                        {
                            state = SyntaxElement.Type;
                        }
                        else if (state == SyntaxElement.Type && !string.Equals(part, "=", StringComparison.Ordinal)) // Il faut continuer à récuperer le type
                        {
                            valueType += part;
                        }
                        else if (state == SyntaxElement.Type && string.Equals(part, "=", StringComparison.Ordinal))  // Fin du type, on va récupérer la
                                                                                                                     // valeur
                        {
                            state = SyntaxElement.Value;
                        }
                        else if (state == SyntaxElement.Type && string.Equals(part, ":", StringComparison.Ordinal))
                        {
                            state = SyntaxElement.Error;
                        }
                        else if (state == SyntaxElement.Value) // C'est la valeur
                        {
                            value += part;
                        }
                    }
                    
                    if (state != SyntaxElement.Error) // La syntaxe est respectée
                    {
                        // Only type and value are used; a blank line reaches this call with an
                        // empty type and makes WriteValue throw.
                        WriteValue(valueType, value);
                    }
                }
            }

            // Returns the LicenceWriter's stream once every line is processed; blocks left without
            // an END are not disposed here.
            return writer.LicenceStream;
        }

        /// <summary>
        /// Converts the text to the type named in valueType, compared upper-cased so 'int32' and
        /// 'Int32' match, and writes it into the current block. Convert throws FormatException on
        /// text that does not parse. A value line outside any block fails because _currentBloc is
        /// null.
        /// </summary>
        private void WriteValue(string valueType, string value)
        {
            switch (valueType.ToUpper(CultureInfo.InvariantCulture))
            {
                case "INT32":
                {
                    _currentBloc.Write(Convert.ToInt32(value.Trim(), CultureInfo.InvariantCulture));
                    break;
                }
                case "STRING":
                {
                    _currentBloc.Write(value.Trim());
                    break;
                }
                case "BOOL":
                {
                    _currentBloc.Write(Convert.ToBoolean(value.Trim(), CultureInfo.InvariantCulture));
                    break;
                }
                case "DATETIME":
                {
                    // The line splitter drops the space between a ten-character date and its time,
                    // so one is put back at index 10 before parsing; text shorter than ten
                    // characters makes Insert throw ArgumentOutOfRangeException.
                    value = value.Trim().Insert(10, " ");
                    _currentBloc.Write(Convert.ToDateTime(value, CultureInfo.InvariantCulture));
                    break;
                }
                case "DOUBLE":
                {
                    _currentBloc.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                }
                case "INT64":
                {
                    _currentBloc.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    break;
                }
                case "DECIMAL":
                {
                    _currentBloc.Write(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
                    break;
                }
                case "NULLABLEDATETIME":
                {
                    // This case and the NULLABLE cases below write null for empty text or NULL in
                    // any letter case; otherwise they parse the text with Convert under the
                    // invariant culture.
                    DateTime? nullableDateTime = null;
                    if (!IsEmptyOrNull(value))
                    {
                        nullableDateTime = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    }
                    _currentBloc.Write(nullableDateTime); 
                    break;
                }
                case "NULLABLEBOOL":
                {
                    bool? nullableBoolean = null;
                    if (!IsEmptyOrNull(value))
                    {
                        nullableBoolean = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    }
                    _currentBloc.Write(nullableBoolean);
                    break;
                }
                case "NULLABLEINT32":
                {
                    int? nullableInt32 = null;
                    if (!IsEmptyOrNull(value))
                    {
                        nullableInt32 = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    }
                    _currentBloc.Write(nullableInt32);
                    break;
                }
                case "NULLABLEDOUBLE":
                {
                    double? nullableDouble;
                    nullableDouble = null;
                    if (!IsEmptyOrNull(value))
                    {
                        nullableDouble = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    }
                    _currentBloc.Write(nullableDouble);
                    break;
                }
                case "NULLABLEINT64":
                {
                    long? nullableInt64;
                    nullableInt64 = null;
                    if (!IsEmptyOrNull(value))
                    {
                        nullableInt64 = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    }
                    _currentBloc.Write(nullableInt64);
                    break;
                }
                case "NULLABLEDECIMAL":
                {
                    decimal? nullableDecimal = null;
                    if (!IsEmptyOrNull(value))
                    {
                        nullableDecimal = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    }
                    _currentBloc.Write(nullableDecimal);
                    break;
                }
                case "UNKNOWN":
                {
                    // Calls the Write overload that takes no argument; the value text is ignored.
                    _currentBloc.Write();
                        break;
                }
                default:
                    // Any other type name, including an empty one, stops the whole conversion.
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, "Type {0} non géré", valueType));
            }
        }

        /// <summary>
        /// True for empty text or NULL in any letter case. The value is never null here, because
        /// callers pass the accumulated string, which starts empty.
        /// </summary>
        private static bool IsEmptyOrNull(string value)
        {
            return string.Equals(value.ToUpper(CultureInfo.InvariantCulture), "NULL", StringComparison.Ordinal) ||
                   string.IsNullOrEmpty(value.ToUpper(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads every line of the reader into a list before any parsing; ReadLine strips the line
        /// ends.
        /// </summary>
        private static List<string> getLines(StringReader reader)
        {
            string line = reader.ReadLine();
            List<string> returnList = new List<string>();
            while (line != null)
            {
                returnList.Add(line);
                line = reader.ReadLine();
            }
            return returnList;
        }

        /// <summary>
        /// Bytes handed to each SignedBinaryBlock that a SignedData line creates; each call returns
        /// a new array.
        /// </summary>
        private byte[] getPrivateKey()
        {
            return new byte[308];
        }

        /// <summary>
        /// Bytes handed to each CryptedBinaryBlock that a CryptedData line creates; each call
        /// returns a new array.
        /// </summary>
        private byte[] getKey()
        {
            return new byte[16];
        }
    }
}
