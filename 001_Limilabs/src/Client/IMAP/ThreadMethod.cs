/*
 * Names the threading algorithms. ChooseBest prefers REFERENCES, then ORDEREDSUBJECT, and returns
 * null when the list has neither, so callers must handle null.
 */
using System;
using System.Collections.Generic;
using Limilabs.Mail;

namespace Limilabs.Client.IMAP
{
    [Serializable]
    public class ThreadMethod : BasicConstant 
    {
        internal ThreadMethod( string name )
            : base( name )
        {
        }

        public static ThreadMethod OrderedSubject = new ThreadMethod( "ORDEREDSUBJECT" );

        public static ThreadMethod References = new ThreadMethod( "REFERENCES" );

        /// <summary>
        /// Chooses: REFERENCES, ORDEREDSUBJECT or null.
        /// </summary>
        public static ThreadMethod ChooseBest( IList<ThreadMethod> methods )
        {
            // The match uses the list's Contains, so it depends on how BasicConstant defines
            // equality for instances built from capability text.
            if ( methods.Contains( References ) )
                return References;

            if ( methods.Contains( OrderedSubject ) )
                return OrderedSubject;

            return null;
        }
    }
}
