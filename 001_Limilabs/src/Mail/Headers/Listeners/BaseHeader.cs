using System;
using System.Collections.Generic;


namespace Limilabs.Mail.Headers.Listeners
{
    /// <summary>
    /// Base class for any header implementation.
    /// </summary>
    [Serializable]
    abstract class BaseHeader
    {
        /// <summary>
        /// Gets a value indicating whether value assigned to this header is empty.
        /// </summary>
        /// <value><c>true</c> if this header contains empty value; otherwise, <c>false</c>.</value>
        public abstract bool IsEmpty { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this header value has been modified.
        /// </summary>
        /// <value><c>true</c> if this header value has been modified; otherwise, <c>false</c>.</value>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Gets the header key name.
        /// </summary>
        /// <value>The key.</value>
        public string Key { get; private set; }

        /// <summary>
        /// Gets the header value.
        /// </summary>
        /// <returns>Raw header value.</returns>
        public abstract List<string> GetHeaderValue ();

        /// <summary>
        /// Sets the header value. This method is called after Mime parsing is performed.
        /// </summary>
        /// <param name="value">Raw header value.</param>
        public virtual void ParseHeaderValue(List<string> value)
        {
            // Parsing loads the value as it came from the message, so the header starts out
            // unmodified. Overrides that fill their own fields should call this base method, or
            // the header keeps its earlier dirty state.
            IsDirty = false;
        }

        public void ParseHeaderValue(string value)
        {
            // Wraps a single raw line in a one-item list so both overloads go through the same
            // virtual parse path.
            ParseHeaderValue(new List<string>{value});
        }

        protected BaseHeader(string key)
        {
            // The key is fixed once the header is built, because its setter is private.
            Key = key;
        }
    }
}
