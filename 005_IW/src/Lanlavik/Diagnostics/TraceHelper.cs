/*
 * Writes trace lines in a fixed text format through System.Diagnostics.Trace, and reads those
 * lines back one field at a time. AppendLine builds a line from a TraceParameter, the instance's
 * Category and its HashCodesEnabled flag. The line is the protocol prefix, a ':' and then
 * label=value pairs, each ended by ';'. The static Parse methods each search a line for one label
 * and return the text up to the next ';'. TraceItemBase relies on them to rebuild a line's fields.
 * Descriptors registered through RegisterDescriptor sit in a static table that every instance
 * shares, and they supply the sender text for a type or its subtypes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

using Lanlavik.ComponentModel;

using Io = System.IO;
using Dia = System.Diagnostics;
using Coll = System.Collections.Generic;

namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// Produit et analyse les lignes de trace du protocole ZALNETRO.Trace.
    /// </summary>
    public class TraceHelper
    {
        /// <summary>
        /// Written before the first ':' of every line. IsMatchingProtocol requires the text before
        /// that ':' to equal this value exactly, and ParseMessage drops everything up to that ':'.
        /// </summary>
        private const string _protocole = "ZALNETRO.Trace";
        /// <summary>
        /// Parse finds each label by a case-insensitive, first-occurrence search. No label occurs
        /// inside another one: sender= is not part of senderHashCode=, and call= is not part of
        /// callType=. So the search lands on the intended field, unless a value written earlier in
        /// the line itself contains a label.
        /// </summary>
        private const string _categoryLabel = "category=";
        private const string _indentationLabel = "indentation=";
        private const string _ownerLabel = "owner=";
        private const string _callNameLabel = "call=";
        private const string _callTypeLabel = "callType=";
        private const string _argumentLabel = "argument=";
        private const string _senderLabel = "sender=";
        private const string _senderHashCodeLabel = "senderHashCode=";
        private const string _targetLabel = "target=";
        private const string _targetHashCodeLabel = "targetHashCode=";
        private const string _handledLabel = "handled=";
        private const string _commentsLabel = "comments=";
        /// <summary>
        /// Ends every field, the last comments= field included, so Parse always finds an end for a
        /// field written by AppendLine. A value that contains ';' is cut at that character when it
        /// is read back.
        /// </summary>
        private const char _separator = ';';

        /// <summary>
        /// Written into the category= field of every line this instance emits, and read back by
        /// ParseCategory.
        /// </summary>
        private readonly string _category;

        /// <summary>
        /// Static, so a registration made through any instance or class affects the descriptions
        /// produced by all instances. Each entry turns an object into text and is also given the
        /// calling helper.
        /// </summary>
        private static Coll::Dictionary<Type, Func<Object, TraceHelper, string>> _descriptors =
            new Coll::Dictionary<Type, Func<Object, TraceHelper, string>>();

        public static void RegisterDescriptor(Type type, Func<Object, TraceHelper, String> descriptor)
        {
            // Dictionary.Add throws ArgumentException when the type is already a key, so each type
            // can be registered only once for the life of the process.
            _descriptors.Add(type, descriptor);
        }

        /// <summary>
        /// When true, AppendLine uses the longer format, which adds the senderHashCode= and
        /// targetHashCode= fields after sender= and target=.
        /// </summary>
        private bool _hashCodesEnabled = false;

        public TraceHelper(string category)
        {
            _category = category;
        }

        public string Category
        {
            get { return _category; }
        }

        /// <summary>
        /// active ou non
        /// </summary>
        public bool HashCodesEnabled
        {
            get
            {
                return _hashCodesEnabled;
            }
            set
            {
                _hashCodesEnabled = value;
            }
        }

        /// <summary>
        /// Read only by ToDescription. AppendLine calls ToDescriptionWithContents directly, so the
        /// sender= field uses descriptors whatever this flag says.
        /// </summary>
        public bool ShowParametersContents { get; set; }

        public string ToDescription(Object o)
        {
            if (o == null)
            {
                return "{null}";
            }
            else if (ShowParametersContents)
            {
                // The test is on the exact type, so a subclass of WeakEvent skips this branch and
                // goes through the descriptor lookup. A WeakEvent whose Owner is null does the
                // same.
                if (o.GetType() == typeof(WeakEvent) && ((WeakEvent)o).Owner != null)
                {
                    return (o as WeakEvent).Owner.ToString();
                }

                return ToDescriptionWithContents(o);
            }
            else
            {
                // With contents off, descriptors are ignored and the object's own ToString is
                // used.
                return o.ToString();
            }
        }

        /// <summary>
        /// Accepts either an instance or a Type. A Type argument is named for itself rather than as
        /// the runtime's Type subclass, which is why it is tested before GetType is called.
        /// </summary>
        public string ToShortTypeName(Object o)
        {
            if (o == null)
            {
                return "{null}";
            }
            else if (o is Type)
            {
                Type goodType = (Type)o;
                return DetermineTypeName(goodType);
            }
            else
            {
                return DetermineTypeName(o.GetType());
            }
        }

        /// <summary>
        /// Drops the backtick arity suffix from a generic name and shows only the first type
        /// argument, recursing through ToShortTypeName. Dictionary&lt;string, int&gt; gives
        /// Dictionary&lt;String&gt;, and List&lt;List&lt;int&gt;&gt; gives
        /// List&lt;List&lt;Int32&gt;&gt;. A non-generic type gives its Name, without namespace.
        /// </summary>
        private string DetermineTypeName(Type goodType)
        {
            if (goodType.IsGenericType)
            {
                Int32 indexOfTick = goodType.Name.IndexOf('`');
                string typeName = indexOfTick >= 0 ? goodType.Name.Remove(indexOfTick) : goodType.Name;
                if (goodType.GetGenericArguments().Length > 0)
                {
                    typeName += "<";
                    goodType = goodType.GetGenericArguments()[0];
                    typeName += ToShortTypeName(goodType) + ">";
                    return typeName;
                }
            }

            return goodType.Name;
        }

        public string ToDescriptionWithContents(Object o)
        {
            if (o == null)
            {
                return "{null}";
            }

            //Recherche d'un descripteur spécifique au type
            Func<Object, TraceHelper, string> specificDescriptor = null;
            // A registration for the object's exact type wins over any registration for a base
            // type or an interface.
            if (_descriptors.TryGetValue(o.GetType(), out specificDescriptor))
            {
                return specificDescriptor(o, this);
            }

            //Recherche d'un descripteur pour parent
            foreach (Type type in _descriptors.Keys)
            {
                // Otherwise the first key, in the dictionary's enumeration order, that the
                // object's type derives from or implements is used. When several such base types
                // are registered, which one applies depends on that order.
                if (type.IsAssignableFrom(o.GetType()))
                {
                    return _descriptors[type](o, this);
                }
            }

            //Description par défaut
            string description = o.ToString();

            //Si rien n'a été trouvé, on détermine le type
            if (String.Equals(description, o.GetType().ToString(), StringComparison.Ordinal))
            {
                // Object.ToString, when not overridden, returns the full type name, so equality
                // here means the type supplies no text of its own. The short name is returned
                // instead: a List<int> gives List<Int32> rather than
                // System.Collections.Generic.List`1[System.Int32].
                return DetermineTypeName(o.GetType());
            }
            else
            {
                return o.ToString();
            }
        }

        /// <summary>
        /// InitializeIndent
        /// </summary>
        public static void InitializeIndent()
        {
            // plus utilisée.
        }

        #region Lecture des traces

        public void AppendLine(TraceParameter parameter)
        {
            Requires.NotNull(parameter, nameof(parameter));

            string indentation;
            // The mode becomes the one-character indentation= value that ParseLineMode reads back:
            // Begin gives '>', End gives '<', and any other mode gives '-'.
            switch (parameter.Mode)
            {
                case TraceAppendLineMode.Begin :
                    indentation = ">";
                    break;

                case TraceAppendLineMode.End:
                    indentation = "<";
                    break;

                case TraceAppendLineMode.InLine:
                default:
                    indentation = "-";
                    break;
            }

            // A null or empty value formats as nothing, so owner= then shows only the short type
            // name.
            string senderDescriptionSup = String.IsNullOrEmpty(parameter.SenderDescriptionSup) ? parameter.SenderDescriptionSup : "." + parameter.SenderDescriptionSup;

            string description;
            string comments = parameter.Comments;
            // Both formats write the shared fields in the same order. The null-conditional
            // GetHashCode yields a null int? for a null Sender or Target, and String.Format writes
            // that as an empty hash-code value.
            if (HashCodesEnabled)
            {
                // The last argument, SenderDescriptionSup after a '.', is placed right after the owner type,
                // e.g. "owner=Button.Ok;".
                description = String.Format(CultureInfo.InvariantCulture,
                "{0}:{1}{2};{3}{4};{5}{6}{25};{7}{8};{9}{10};{11}{12};{13}{14};{15}{16};{17}{18};{19}{20};{21}{22};{23}{24};",
                _protocole, _categoryLabel, Category,
                _indentationLabel, indentation,
                _ownerLabel, ToShortTypeName(parameter.Sender),
                _callNameLabel, parameter.CallName,
                _callTypeLabel, parameter.CallType,
                _argumentLabel, parameter.Argument,
                _senderLabel, ToDescriptionWithContents(parameter.Sender),
                _senderHashCodeLabel, parameter.Sender?.GetHashCode(),
                _targetLabel, parameter.Target,
                _targetHashCodeLabel, parameter.Target?.GetHashCode(),
                _handledLabel, parameter.Handled,
                _commentsLabel, comments, senderDescriptionSup);
            }
            else
            {
                // Target and Handled go through String.Format's own conversion, so Target appears
                // as its ToString. Sender, by contrast, is described through
                // ToDescriptionWithContents and named through ToShortTypeName.
                description = String.Format(CultureInfo.InvariantCulture,
                "{0}:{1}{2};{3}{4};{5}{6}{21};{7}{8};{9}{10};{11}{12};{13}{14};{15}{16};{17}{18};{19}{20};",
                _protocole, _categoryLabel, Category,
                _indentationLabel, indentation,
                _ownerLabel, ToShortTypeName(parameter.Sender),
                _callNameLabel, parameter.CallName,
                _callTypeLabel, parameter.CallType,
                _argumentLabel, parameter.Argument,
                _senderLabel, ToDescriptionWithContents(parameter.Sender),
                _targetLabel, parameter.Target,
                _handledLabel, parameter.Handled,
                _commentsLabel, comments, senderDescriptionSup);
            }
            // Dia.Trace names System.Diagnostics.Trace, so the line goes to the listeners
            // configured there. Nothing is returned to the caller.
            Dia.Trace.WriteLine(description);
        }

        /// <summary>
        /// Recherche le message pendant la première occurence de ':' et retourne le texte jusqu'à la fin de la
        /// description
        /// </summary>
        public static string ParseMessage(string description)
        {
            if (String.IsNullOrEmpty(description))
            {
                return String.Empty;
            }

            // With no ':' IndexOf gives -1, the test passes for any non-empty text, and
            // Substring(0) returns the whole text. With ':' as the last character the test fails
            // and the text is also returned whole, colon included. Example:
            // ZALNETRO.Trace:category=UI; gives category=UI;.
            Int32 index = description.IndexOf(':');
            if (index < (description.Length - 1))
            {
                return description.Substring(index + 1);
            }

            return description;
        }

        /// <summary>
        /// parse category
        /// </summary>
        public static string ParseCategory(string description)
        {
            // Returns an empty string when the label or its closing ';' is absent.
            return Parse(description, _categoryLabel);
        }

        /// <summary>
        /// Recherche l'indentation type grâce à la description du TraceHelper
        /// </summary>
        public static TraceAppendLineMode ParseLineMode(string description)
        {
            if (String.IsNullOrEmpty(description))
            {
                return TraceAppendLineMode.InLine;
            }

            // Gets the one-character sign written by AppendLine. char.Parse throws FormatException
            // when the value has more than one character.
            string val = Parse(description, _indentationLabel);
            if (String.IsNullOrEmpty(val) == false/*trouvé :)*/)
            {
                switch (char.Parse(val))
                {
                    case '>':
                        return TraceAppendLineMode.Begin;

                    case '<':
                        return TraceAppendLineMode.End;

                    // '-' and any other single character count as InLine.
                    default:
                        return TraceAppendLineMode.InLine;
                }
            }
            else
            {
                return TraceAppendLineMode.InLine;
            }
        }

        /// <summary>
        /// Parse sender
        /// </summary>
        public static string ParseSender(string description)
        {

            return Parse(description, _senderLabel);
        }

        /// <summary>
        /// Parse owner
        /// </summary>
        public static string ParseOwner(string description)
        {
            return Parse(description, _ownerLabel);
        }

        /// <summary>
        /// Parse méthode évènementielle
        /// </summary>
        public static String ParseEventMethodName(string description)
        {
            string senderMethodeName;
            string evenementielleMethodeType;
            // An empty or absent call= value is returned as an empty string, without a prefix.
            senderMethodeName = Parse(description, _callNameLabel);
            if (!String.IsNullOrEmpty(senderMethodeName))
            {
                evenementielleMethodeType = Parse(description, _callTypeLabel);
                if (!String.IsNullOrEmpty(evenementielleMethodeType))
                {
                    // A prefix is added only when the callType value is exactly Event, Method or
                    // Command, compared case-sensitively. Example: call=Click;callType=Event;
                    // gives E:Click. Any other callType value leaves the name bare.
                    switch (evenementielleMethodeType)
                    {
                        case "Event":
                            senderMethodeName = "E:" + senderMethodeName;
                            break;

                        case "Method":
                            senderMethodeName = "M:" + senderMethodeName;
                            break;

                        case "Command":
                            senderMethodeName = "C:" + senderMethodeName;
                            break;

                    }
                }
            }

            return senderMethodeName;
        }

        /// <summary>
        /// Parse argument
        /// </summary>
        public static string ParseArgument(string description)
        {
            return Parse(description, _argumentLabel);
        }

        /// <summary>
        /// Parse la valeur indiquée par handled
        /// </summary>
        public static string ParseHandled(string description)
        {
            return Parse(description, _handledLabel);
        }

        /// <summary>
        /// Parse sender hash code
        /// </summary>
        public static string ParseSenderHashCode(string description)
        {
            return Parse(description, _senderHashCodeLabel);
        }

        /// <summary>
        /// Parse target
        /// </summary>
        public static string ParseTarget(string description)
        {
            return Parse(description, _targetLabel);
        }

        /// <summary>
        /// Parse target hash code
        /// </summary>
        public static string ParseTargetHashCode(string description)
        {
            return Parse(description, _targetHashCodeLabel);
        }

        /// <summary>
        /// Parse comments
        /// </summary>
        public static string ParseComments(string description)
        {
            return Parse(description, _commentsLabel);
        }

        /// <summary>
        /// Extrait la valeur associée au label jusqu'au séparateur suivant
        /// </summary>
        public static string Parse(string description, string label)
        {
            // Returns an empty string for empty input, an empty label, a missing label, or a label
            // with no ';' after it, so callers never get null.
            if (String.IsNullOrEmpty(description))
            {
                return String.Empty;
            }

            if (String.IsNullOrEmpty(label) == false)
            {
                //Recherche du label
                Int32 indexOfCategoryLabel = description.IndexOf(label, StringComparison.OrdinalIgnoreCase);
                if (indexOfCategoryLabel >= 0)
                {
                    //Recherche d'un séparateur à partir du label
                    Int32 indexOfCategoryEndIndex = description.IndexOf(_separator, indexOfCategoryLabel);
                    // The separator search starts at the label itself. Labels contain no ';', so
                    // the first ';' found is the one ending this value. Example: in
                    // ZALNETRO.Trace:category=UI; the label is at 15, the value starts at 24 and
                    // ';' is at 26, so Substring(24, 2) gives UI.
                    if (indexOfCategoryEndIndex >= 0)
                    {
                        Int32 start = indexOfCategoryLabel + label.Length;
                        return description.Substring(start, indexOfCategoryEndIndex - start);
                    }
                    else
                    {
                        // A label followed by no ';', as in a truncated line, yields an empty
                        // value rather than the rest of the text.
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        public static bool IsMatchingProtocol(string description)
        {
            string protocole;
            if (String.IsNullOrEmpty(description))
            {
                protocole = String.Empty;
            }
            else
            {
                // The prefix is found ignoring case and may sit anywhere in the text, not only at
                // its start.
                Int32 indexOfProtocole = description.IndexOf(_protocole , StringComparison.OrdinalIgnoreCase);
                if (indexOfProtocole >= 0)
                {
                    Int32 indexOfProtocoleEndIndex = description.IndexOf(':', indexOfProtocole);
                    if (indexOfProtocoleEndIndex >= 0)
                    {
                        protocole = description.Substring(indexOfProtocole, indexOfProtocoleEndIndex - indexOfProtocole);
                    }
                    else
                    {
                        protocole = String.Empty;
                    }
                }
                else
                {
                    protocole = String.Empty;
                }
            }

            // The comparison is ordinal and case-sensitive, so zalnetro.trace: fails here even
            // though IndexOf found it. ZALNETRO.TraceX: also fails, because the extracted text
            // runs up to the ':'.
            return protocole.Equals(_protocole);
        }
        #endregion
    }
}
