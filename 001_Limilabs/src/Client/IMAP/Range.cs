using System;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// Range of numbers to be fetched.
    /// Each range element can be...
    /// 500 - indicates single number
    /// 1:100 - indicates all numbers between 1 and 100 inclusive.
    /// 1:* - indicates all numbers equal or greater than 1
    /// *:1 - indicates all numbers equal or lower than 1
    /// 500:550,600:* - equal to: 500,501,502,...,549,550,600,601,...
    /// </summary>
    public class Range
    {
        /// <summary>
        /// Lower value.
        /// </summary>
        public Int64? Start { get; private set; }

        /// <summary>
        /// Greater value.
        /// </summary>
        public Int64? End { get; private set; }

        /// <summary>
        /// No ordering check is made. A null bound stands for "*".
        /// </summary>
        public Range( Int64? start, Int64? end )
        {            
            Start = start;
            End = end;
        }

        /// <summary>
        /// Range(5, null) gives "5:*", and both null gives "*:*". A single number still renders as
        /// a pair, e.g. "500:500".
        /// </summary>
        internal string Render()
        {
            string s = Start != null ? Start.ToString() : "*";
            string e = End != null ? End.ToString() : "*";

            return string.Format( "{0}:{1}", s, e );
        }

        /// <summary>
        /// [start:end]
        /// </summary>
        public static Range Create( Int64 start, Int64 end )
        {
            return new Range( start, end );
        }

        /// <summary>
        /// [start:*]
        /// </summary>
        public static Range From( Int64 start )
        {
            return new Range( start, null );
        }

        /// <summary>
        /// [*:end]
        /// </summary>
        public static Range To( Int64 end )
        {
            // To(10) renders "*:10".
            return new Range( null, end );
        }
    }
}
