using System;
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Listeners.Date;
using Limilabs.Mail.Headers.Parsers;

// ReSharper disable CheckNamespace
namespace Limilabs.Mail.Headers.Listeners
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Tracking information for tracing a message as it traverses the Internet.
    /// </summary>
    [Serializable]
    class ReceivedHeader : BaseHeader
    {
        /// <summary>
        /// Changes to the list set IsDirty through the Change handler.
        /// </summary>
        NotifyCollection<ReceivedEntry> _list;

        ///<summary>
        /// List of received entries.
        ///</summary>
        public IList<ReceivedEntry> Value
        {
            get { return _list; }
        }

        /// <summary>
        /// Gets a value indicating whether this header has no value.
        /// </summary>
        public override bool IsEmpty
        {
            get { return _list.Count == 0; }
        }

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReceivedHeader()
            : base("Received")
        {
            _list = new NotifyCollection<ReceivedEntry>();
            _list.Change += delegate
                {
                    IsDirty = true;
                };
        }

        #endregion

        /// <summary>
        /// Parses the header's value.
        /// </summary>
        /// <param name="values">Header's value.</param>
        public override void ParseHeaderValue(List<string> values)
        {
            base.ParseHeaderValue(values);
            // Builds one entry per header line, with comments removed first. Assigning a new
            // collection drops the old handler, so it is attached again below.
            _list = new NotifyCollection<ReceivedEntry>(values.ConvertAll(x => ReceivedEntry.Parse(new CommentsRemover().Remove(x))));
            _list.Change += delegate
                {
                    IsDirty = true;
                };

        }

        /// <summary>
        /// Get headers string that represents this header's value.
        /// </summary>
        public override List<string> GetHeaderValue()
        {
            return _list.ConvertAll(x => x.Render());
        }
    }
}
