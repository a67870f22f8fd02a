/*
 * Holds the Gmail labels of one message, filled from a FETCH response. Parse builds a parentheses
 * tree from the text, and Process reads the UID and every value inside the X-GM-LABELS group.
 */
using System;
using System.Collections.Generic;
using Limilabs.Client.IMAP.Response;

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// Gmail labels of a message.
    /// </summary>
    public class GmailMessageLabels
    {
        /// <summary>
        /// UID.
        /// </summary>
        public Int64? UID { get; internal set; }

        /// <summary>
        /// Message number.
        /// </summary>
        public Int64 MessageNumber { get; private set; }

        /// <summary>
        /// X-GM-LABELS
        /// </summary>
        public List<String> Labels { get; private set; }

        internal GmailMessageLabels( Int64 messageNumber )
        {
            MessageNumber = messageNumber;
            // Starting with an empty list means a response without X-GM-LABELS leaves Labels empty
            // rather than null.
            Labels = new List<string>();
        }

        internal GmailMessageLabels Parse( string line )
        {
            ParenthesesTreeElement root = ParenthesesTreeElement.Parse( line );
            return Process( root ); 
        }

        /// <summary>
        /// Labels are appended rather than replaced, so calling Process twice on one instance
        /// repeats every label.
        /// </summary>
        internal GmailMessageLabels Process( ParenthesesTreeElement root )
        {
            string uidStr = root.FindParameterValue( "UID" );
            UID = String.IsNullOrEmpty( uidStr ) ? (Int64?    ) null : Int64.Parse( uidStr );

            ParenthesesTreeElement element = root.FindParameter("X-GM-LABELS");
            if (element != null)
            {
                foreach ( var child in element.Children )
                {
                    Labels.Add(child.Value);
                }
            }

            return this;
        }
    }
}
