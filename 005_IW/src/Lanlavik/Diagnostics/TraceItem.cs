/*
 * Turns one trace line into a read-only display item and chains the items into a doubly linked
 * list in creation order. The constructor reads every field through TraceHelper's static Parse
 * methods, prefixes the message with the line's sign and clamps the indent level to zero or more.
 * It also sets the next link of the item passed as previous. Selection works over that list.
 * Setting IsSelected notifies every item of a Begin..End bloc at the same indent level.
 * IsContenedInCurrentSelection looks for the nearest selected item in each direction to decide
 * whether this item lies inside a selected bloc. The four derived classes only choose what reaches
 * the base constructor.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Lanlavik.Diagnostics
{
    public class TraceItemBase : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// _nextItem is only written by the constructor of the item that follows, so it stays null
        /// until an item is built with this one as previous.
        /// </summary>
        private TraceItemBase _previousItem = null;
        private TraceItemBase _nextItem = null;

        private int _indentLevel;
        /// <summary>
        /// One indentation step of four spaces, repeated once per level by the indentation text
        /// properties.
        /// </summary>
        private const string _indentText = "    ";

        /// <summary>
        /// Text after the first ':' of the description, then prefixed in the constructor with the
        /// line's sign.
        /// </summary>
        private readonly string _message;
        private readonly string _category;
        private TraceAppendLineMode _lineMode;
        /// <summary>
        /// Kept as given and exposed through PreviousTime and its millisecond forms.
        /// </summary>
        private TimeSpan _timeSpan;

        private readonly int _num;
        private readonly string _description;
        private readonly string _indentSign;
        private readonly string _owner;
        private readonly string _eventMethodName;
        private readonly string _argument;
        private readonly string _sender;
        private readonly string _target;
        private readonly string _senderHashCode;
        private readonly string _targetHashCode;
        private readonly string _handled;
        private readonly string _comments;
        private readonly bool _isMatchingProtocol;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscriber nothing is raised.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public TraceItemBase PreviousItem
        {
            get { return _previousItem; }
        }

        public TraceItemBase NextItem
        {
            get { return _nextItem; }
        }

        /// <summary>
        /// constructeur interne
        /// </summary>
        protected TraceItemBase(Int32 num, TimeSpan ts, string description, Int32 currentIndentLevel, TraceItemBase previousItem)
        {
            _previousItem = previousItem;
            if (previousItem != null)
            {
                // Building items one after another builds the list. If two items are built with
                // the same previous item, that item's next link points to the later one.
                previousItem._nextItem = this;
            }

            _num = num; // id, identifiant
            _description = description;
            _timeSpan = ts;
            // Each Parse call returns an empty string for text that is not a protocol line. Such
            // an item keeps the whole text as its message, is InLine, and has empty fields.
            _message = TraceHelper.ParseMessage(description);
            _lineMode = TraceHelper.ParseLineMode(description);
            _category = TraceHelper.ParseCategory(description);

            _sender = TraceHelper.ParseSender(description);
            _owner = TraceHelper.ParseOwner(description);
            _eventMethodName = TraceHelper.ParseEventMethodName(description);
            _argument = TraceHelper.ParseArgument(description);
            _handled = TraceHelper.ParseHandled(description);
            _senderHashCode = TraceHelper.ParseSenderHashCode(description);
            _target = TraceHelper.ParseTarget(description);
            _targetHashCode = TraceHelper.ParseTargetHashCode(description);
            _comments = TraceHelper.ParseComments(description);
            _isMatchingProtocol = TraceHelper.IsMatchingProtocol(description);

            // The prefix matches the sign found in the indentation= field: '- ', '> ' or '< '.
            // IndentSign holds the same text.
            switch (_lineMode)
            {
                case TraceAppendLineMode.InLine:
                    _message = "- " + _message;
                    _indentSign = "- ";
                    break;

                case TraceAppendLineMode.Begin:
                    _message = "> " + _message;
                    _indentSign = "> ";
                    break;

                case TraceAppendLineMode.End:
                    _message = "< " + _message;
                    _indentSign = "< ";
                    break;

                default:
                    break;
            }

            _indentLevel = currentIndentLevel;
            // A negative level is stored as 0, so the indentation text properties never repeat a
            // negative number of times.
            if (_indentLevel < 0)
            {
                _indentLevel = 0;
            }
        }

        public Int32 IndentLevel
        {
            get { return _indentLevel; }
        }

        public static string IndentOneAsText
        {
            get { return _indentText; }
        }

        /// <summary>
        /// One step shorter than IndentLevelAsText: level 3 gives 8 spaces, and levels 0 and 1 give
        /// an empty string.
        /// </summary>
        public string IndentLevelMinorOneAsText
        {
            get
            {
                if (IndentLevel <= 0)
                {
                    return string.Empty;
                }

                System.Text.StringBuilder text = new System.Text.StringBuilder();
                for (Int32 i = 0; i < IndentLevel - 1; i++)
                {
                    text.Append(_indentText);
                }

                return text.ToString();
            }
        }

        /// <summary>
        /// Level 2 gives 8 spaces, and level 0 gives an empty string.
        /// </summary>
        public string IndentLevelAsText
        {
            get
            {
                if (IndentLevel <= 0)
                {
                    return string.Empty;
                }

                System.Text.StringBuilder text = new System.Text.StringBuilder();
                for (Int32 i = 0; i < IndentLevel; i++)
                {
                    text.Append(_indentText);
                }

                return text.ToString();
            }
        }

        public string Message
        {
            get { return _message; }
        }

        public string Category
        {
            get { return _category; }
        }

        public TraceAppendLineMode LineMode
        {
            get { return _lineMode; }
        }

        public TimeSpan PreviousTime
        {
            get { return _timeSpan; }
        }

        public Double PreviousTotalMilliseconds
        {
            get { return _timeSpan.TotalMilliseconds; }
        }

        public string PreviousTotalMillisecondsAsString
        {
            // Uses invariant culture and three decimals: 1.5 ms gives 1.500 ms.
            get { return System.String.Format(CultureInfo.InvariantCulture, "{0:0.000} ms.", this.PreviousTotalMilliseconds); }
        }

        public Int32 Num
        {
            get { return _num; }
        }

        public string Description
        {
            get { return _description; }
        }

        public string IndentSign
        {
            get { return _indentSign; }
        }

        public string Owner
        {
            get { return _owner; }
        }

        public string EventMethodName
        {
            get { return _eventMethodName; }
        }
        
        public string Argument
        {
            get { return _argument; }
        }

        public string Sender
        {
            get { return _sender; }
        }

        public string Target
        {
            get { return _target; }
        }

        public string SenderHashCode
        {
            get { return _senderHashCode; }
        }

        public string TargetHashCode
        {
            get { return _targetHashCode; }
        }

        public string Handled
        {
            get { return _handled; }
        }

        public string Comments
        {
            get { return _comments; }
        }

        public bool IsMatchingProtocol
        {
            get { return _isMatchingProtocol; }
        }
        
        #region methodsListener
        private bool _isSelected = false;

        /// <summary>
        /// Get/Set indiquant qu'une ligne est sélectionnée ou non
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                // Assigning the current value returns before any notification, so repeated
                // assignments raise nothing.
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;

                this.RaisePropertyChanged("IsSelected");
                // This item's own containment depends on IsSelected, hence the second
                // notification.
                this.RaisePropertyChanged("IsContenedInCurrentSelection");

                // Only items whose containment can change are notified: for a Begin, the items up
                // to its End; for an End, the items back to its Begin. An InLine item notifies
                // only itself.
                switch (_lineMode)
                {
                    case TraceAppendLineMode.Begin:
                        {
                            TraceItemBase titem = this;

                            // les descendants
                            while (titem != null)
                            {
                                titem.RaisePropertyChanged("IsContenedInCurrentSelection");
                                titem = titem._nextItem;

                                // The bloc ends at the first End at exactly this item's indent
                                // level. End items of deeper blocs are passed over, and with no
                                // matching End the walk runs to the last item.
                                if (titem != null
                                    && titem._lineMode == TraceAppendLineMode.End
                                    && titem._indentLevel == this._indentLevel)
                                {
                                    titem.RaisePropertyChanged("IsContenedInCurrentSelection");
                                    break;
                                }
                            }
                        }
                        break;

                    case TraceAppendLineMode.End:
                        {
                            TraceItemBase titem = this;

                            // les ascendants
                            while (titem != null)
                            {
                                titem.RaisePropertyChanged("IsContenedInCurrentSelection");
                                titem = titem._previousItem;

                                // Mirrors the Begin case backwards, stopping at the first Begin at
                                // exactly this item's indent level.
                                if (titem != null
                                    && titem._lineMode == TraceAppendLineMode.Begin
                                    && titem._indentLevel == this._indentLevel)
                                {
                                    titem.RaisePropertyChanged("IsContenedInCurrentSelection");
                                    break;
                                }
                            }

                        }
                        break;

                    case TraceAppendLineMode.InLine:
                    default:

                        break;
                }
            }
        }

        public bool IsContenedInCurrentSelection
        {
            get
            {
                if (IsSelected)
                {
                    return true;
                }

                // Only the nearest selected item in each direction decides the result. Unselected
                // items are skipped.
                TraceItemBase titem = this;
                // les descendants
                while (titem != null)
                {
                    titem = titem._nextItem;
                    if (titem == null)
                    {
                        break;
                    }

                    if (titem.IsSelected == false)
                    {
                        continue;
                    }

                    // Find one Item selected
                    switch (titem.LineMode)
                    {
                        // A selected InLine or Begin ahead is not the end of a bloc enclosing this
                        // item, so the result is false. A selected End at this level or shallower
                        // closes an enclosing bloc, so the result is true. A deeper End is skipped
                        // and the scan goes on.
                        case TraceAppendLineMode.InLine:
                            return false;

                        case TraceAppendLineMode.Begin:
                            return false;

                        case TraceAppendLineMode.End:
                            {
                                if (titem.IndentLevel <= this.IndentLevel)
                                {
                                    return true;
                                }
                            }
                            break;
                    }
                }

                // les ascendants
                titem = this;
                // Mirrors the forward scan. Example: a Begin at level 0, an InLine at 1 and an End
                // at 0, with only the Begin selected. For the InLine item the forward scan finds
                // nothing selected, then the backward scan meets the Begin, 0 <= 1, and returns
                // true.
                while (titem != null)
                {
                    titem = titem._previousItem;
                    if (titem == null)
                    {
                        break;
                    }

                    if (titem.IsSelected == false)
                    {
                        continue;
                    }


                    switch (titem.LineMode)
                    {
                        case TraceAppendLineMode.InLine:
                            return false;

                        case TraceAppendLineMode.Begin:
                            {
                                if (titem.IndentLevel <= this.IndentLevel)
                                {
                                    return true;
                                }
                            }
                            break;

                        case TraceAppendLineMode.End:
                            return false;
                    }
                }

                // Reached when neither direction holds a selected item that decides the result.
                return false;

            }
        }


        #endregion
    }

    /// <summary>
    /// The only derived class that passes a caller-supplied description to the base.
    /// </summary>
    public class TraceItem : TraceItemBase
    {
        public TraceItem(
            Int32 num,
            TimeSpan ts,
            string description,
            Int32 currentIndentLevel,
            TraceItemBase previousItem)
            : base(num, ts, description, currentIndentLevel, previousItem)
        {
        }
    }

    public class TraceItemLine : TraceItemBase
    {
        /// <summary>
        /// Built from the fixed description "-", which holds no ':' and no labels. The message
        /// becomes "- -", the mode is InLine, every parsed field is empty and IsMatchingProtocol is
        /// false.
        /// </summary>
        public TraceItemLine(Int32 num, TimeSpan ts, Int32 currentIndentLevel, TraceItemBase previousItem)
            : base(num, ts, "-", currentIndentLevel, previousItem)
        {
        }
    }

    public class TraceItemBeginIndentedBloc : TraceItemBase
    {
        /// <summary>
        /// Makes the same base call as TraceItemLine, so its fields are identical and its LineMode
        /// is InLine. It differs from TraceItemLine only by its type.
        /// </summary>
        public TraceItemBeginIndentedBloc(Int32 num, TimeSpan ts, Int32 currentIndentLevel, TraceItemBase previousItem)
            : base(num, ts, "-", currentIndentLevel, previousItem)
        {
        }
    }

    public class TraceItemEndIndentedBloc : TraceItemBase
    {
        /// <summary>
        /// Makes the same base call as TraceItemLine, so its LineMode is also InLine and it differs
        /// only by its type.
        /// </summary>
        public TraceItemEndIndentedBloc(Int32 num, TimeSpan ts, Int32 currentIndentLevel, TraceItemBase previousItem)
            : base(num, ts, "-", currentIndentLevel, previousItem)
        {
        }
    }
}
