/*
 * Represents one node of a thread tree: a message identified by UID or message number, with the
 * replies to it held in Children.
 */
using System;
using System.Collections.Generic;

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// Thread.
    /// </summary>
    public class MessageThread
    {   
        /// <summary>
        /// UID
        /// </summary>
        public Int64? UID { get; internal set; }

        /// <summary>
        /// Message number.
        /// </summary>
        public Int64? MessageNumber { get; internal set; }

        /// <summary>
        /// Child threads.
        /// </summary>
        public List<MessageThread> Children { get; private set; }

        internal MessageThread()
        {
            Children = new List<MessageThread>();
        }

        public override string ToString()
        {
            // A null UID prints as nothing, so UID 5 with two children gives 5(2 children) and a
            // number-only node gives (2 children).
            return UID + (Children.Count > 0 ? string.Format( "({0} children)", Children.Count ) : "" );
        }
    }
}
