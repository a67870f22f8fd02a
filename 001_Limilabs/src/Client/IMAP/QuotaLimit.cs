using System;

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// One quota resource. Current and Maximum are set after construction and read 0 until then.
    /// </summary>
    public class QuotaLimit
    {
        /// <summary>
        /// Resource name.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Current usage in units allowed for this resource.
        /// </summary>
        public Int64 Current { get; internal set; }

        /// <summary>
        /// Configured limit for this resource.
        /// </summary>
        public Int64 Maximum { get; internal set; }

        internal QuotaLimit( String name )
        {
            Name = name;
        }
    }
}
