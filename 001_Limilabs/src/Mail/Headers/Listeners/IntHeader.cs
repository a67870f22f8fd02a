using System;
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Parsers;

// ReSharper disable CheckNamespace
namespace Limilabs.Mail.Headers.Listeners
// ReSharper restore CheckNamespace
{
    ///<summary>
    /// Generic header represented by int value.
    ///</summary>
    [Serializable]
    class IntHeader : BaseHeader
    {
        int? _value;

        /// <summary>
        /// Value of the header.
        /// </summary>
        public int? Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // Any assignment marks the header dirty, even when the value does not change.
                IsDirty = true;
            }
        }

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="header">Header name.</param>
        public IntHeader(string header)
            : base(header)
        {
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether this header has no value.
        /// </summary>
        public override bool IsEmpty
        {
            get { return _value == null; }
        }

        /// <summary>
        /// Set header value.
        /// </summary>
        /// <param name="values">Header value.</param>
        public override void ParseHeaderValue(List<string> values)
        {
            // The base call runs first, and the value is then rebuilt from the raw lines.
            base.ParseHeaderValue(values);

            if (values.Count == 0)
            {
                _value = null;
                return;
            }

            // Only the first line is used, and comments are removed before the number is parsed.
            string value = new CommentsRemover().Remove(values[0]);

            int number;
            // A non-numeric or out-of-range value leaves the header empty and throws nothing.
            if (int.TryParse(value, out number))
                _value = number;
            else
                _value = null;
        }

        /// <summary>
        /// Returns string value list.
        /// </summary>
        public override List<string> GetHeaderValue()
        {
            // Null means the header has no value to render.
            if (_value == null)
                return null;

            return new List<string>
                {
                    _value.ToString()
                };
        }
    }
}
