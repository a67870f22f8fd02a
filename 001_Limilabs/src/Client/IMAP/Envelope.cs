/*
 * Builds a message's envelope data from the text of one FETCH response. Parse turns the raw text
 * into a parentheses tree, and Process reads the named items UID, INTERNALDATE, X-GM-THRID,
 * X-GM-MSGID and RFC822.SIZE, then the ten positional fields of the ENVELOPE group. The private
 * list helpers turn address groups into MailBox objects, and text fields go through HeaderDecoder.
 * The constructor sets only the message number. Process fills the rest and returns the same
 * instance, so building and parsing chain in one expression.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Limilabs.Mail.Headers;
using Limilabs.Client.IMAP.Response;
using Limilabs.Client.IMAP;

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// Envelope structure of a message. This is computed by the server by parsing 
    /// the [RFC-2822] header into the component parts, defaulting various fields 
    /// as necessary.
    /// </summary>
    public class Envelope
    {
        /// <summary>
        /// UID, if present.
        /// </summary>
        public Int64? UID { get; internal set; }

        /// <summary>
        /// Message number.
        /// </summary>
        public Int64 MessageNumber { get; private set; }

        /// <summary>
        /// Subject.
        /// </summary>
        public String Subject { get; private set; }

        /// <summary>
        /// In-Reply-To.
        /// </summary>
        public String InReplyTo { get; private set; }

        /// <summary>
        /// MessageID.
        /// </summary>
        public String MessageID { get; private set; }

        /// <summary>
        /// Message date (null if no valid date found in response).
        /// </summary>
        public DateTime? Date { get; private set; }

        /// <summary>
        /// From.
        /// </summary>
        public IList<MailBox> From { get; private set; }

        /// <summary>
        /// Sender.
        /// </summary>
        public MailBox Sender { get; private set; }

        /// <summary>
        /// Reply-To.
        /// </summary>
        public IList<MailAddress> ReplyTo { get; private set; }

        /// <summary>
        /// To.
        /// </summary>
        public IList<MailAddress> To { get; private set; }

        /// <summary>
        /// Cc.
        /// </summary>
        public IList<MailAddress> Cc { get; private set; }

        /// <summary>
        /// Bcc.
        /// </summary>
        public IList<MailAddress> Bcc { get; private set; }

        /// <summary>
        /// Message arrival date as sent by the server.
        /// </summary>
        public String InternalDate { get; private set; }

        /// <summary>
        /// x-gm-thrid
        /// </summary>
        public String GmailThreadId { get; private set; }

        /// <summary>
        /// x-gm-msgid
        /// </summary>
        public String GmailMessageId { get; private set; }

        /// <summary>
        /// Message size in bytes.
        /// </summary>
        public Int64? Size { get; private set; }
        
        /// <summary>
        /// Only the message number is set here; every other property stays null until Parse or
        /// Process runs.
        /// </summary>
        internal Envelope( Int64 messageNumber )
        {
            MessageNumber = messageNumber;
        }

        /// <summary>
        /// Returns this instance after filling it, so new Envelope(2).Parse(text) yields a
        /// populated envelope for message 2.
        /// </summary>
        internal Envelope Parse( string response )
        {
            ParenthesesTreeElement root = ParenthesesTreeElement.Parse( response );
            return Process( root );
        }

        internal Envelope Process( ParenthesesTreeElement root )
        {
            string uidStr = root.FindParameterValue( "UID" );
            // A missing or empty UID item leaves UID null, and non-numeric text makes Int64.Parse
            // throw FormatException.
            UID = String.IsNullOrEmpty( uidStr ) ? (Int64?    ) null : Int64.Parse( uidStr );
                         
            InternalDate = root.FindParameterValue( "INTERNALDATE" );
            GmailThreadId = root.FindParameterValue( "X-GM-THRID" );
            GmailMessageId = root.FindParameterValue( "X-GM-MSGID" );

            string sizeStr = root.FindParameterValue( "RFC822.SIZE" );

            // Size follows the same rule as UID: an absent size gives null, and RFC822.SIZE 4521
            // gives 4521.
            Size = String.IsNullOrEmpty( sizeStr ) ? (Int64?    ) null : Int64.Parse( sizeStr );

            // Children of ENVELOPE are positional: 0 date, 1 subject, 2 From, 3 Sender, 4
            // Reply-To, 5 To, 6 Cc, 7 Bcc, 8 In-Reply-To, 9 Message-ID, and every index below
            // depends on that order.
            ParenthesesTreeElement element = root.FindParameter( "ENVELOPE" );

            // Date is null when the parser finds no valid date in the first field.
            Date = Mail.Headers.Listeners.Date.DateTimeParser.Parse( element.GetChildValue( 0 ) );
            Subject = Decode( element.GetChildValue( 1 ) );

            From = CreateMailBoxList( element.Children[2] );

            // Sender is parsed as a list like From, but only its first usable address is kept, and
            // an empty list gives null.
            IList<MailBox> sender = CreateMailBoxList( element.Children[3] );
            Sender = sender.Count > 0 ? sender[0] : null;

            ReplyTo = CreateMailAddressList( element.Children[4] );
            To = CreateMailAddressList( element.Children[5] );
            Cc = CreateMailAddressList( element.Children[6] );
            Bcc = CreateMailAddressList( element.Children[7] );

            // Angle brackets are stripped, so an id written as <a1> is stored as a1.
            InReplyTo = GetBracketId( element.GetChildValue( 8 ) );
            MessageID = GetBracketId( element.GetChildValue( 9 ) );

            Subject = Subject;

            return this;
        }

        /// <summary>
        /// Removes one leading '&lt;' and one trailing '&gt;' only when both are present. Null
        /// stays null, '&lt;&gt;' becomes an empty string, and text with only one bracket is
        /// returned unchanged.
        /// </summary>
        private static string GetBracketId( string id )
        {
            if ( id == null )
                return null;

            if ( id.StartsWith( "<" ) && id.EndsWith( ">" ) )
                return id.Substring( 1, id.Length - 1 - 1 );

            return id;
        }

        /// <summary>
        /// Walks each address group and skips those CreateMailAddress rejects; the result is always
        /// a new list, empty when no group qualifies.
        /// </summary>
        private static IList<MailAddress> CreateMailAddressList( ParenthesesTreeElement element )
        {
            var list = new List<MailAddress>();
            
            foreach( var child in element.Children )
            {
                var address = CreateMailAddress( child );
                
                if (address != null )
                    list.Add( address );
            }

            return list;
        }

        /// <summary>
        /// Does the same walk as CreateMailAddressList but builds MailBox items, and is used for
        /// From and Sender.
        /// </summary>
        private static IList<MailBox> CreateMailBoxList( ParenthesesTreeElement element )
        {
            var list = new List<MailBox>();

            foreach( var child in element.Children )
            {
                var address = CreateMailBox( child );
                
                if (address != null )
                    list.Add( address );
            }

            return list;
        }

        private static MailBox CreateMailBox( ParenthesesTreeElement element )
        {
            // An address whose fields are all NIL, or that has no fields at all (TrueForAll is
            // true on an empty list), is dropped by returning null.
            if ( element.Children.TrueForAll( x => x.IsNIL() ) )
                return null;

            // Field 0 is the display name, and fields 2 and 3 are joined with '@'; field 1 is not
            // read. For example, ("Ann" NIL "u" "d") gives u@d named Ann.
            string name = Decode( element.GetChildValue( 0 ) );
            string host = Decode( element.GetChildValue( 2 ) );
            string domain = Decode( element.GetChildValue( 3 ) );

            return MailBox.CreateWithoutValidation( host + "@" + domain, name );
        }

        /// <summary>
        /// Builds exactly what CreateMailBox builds, returning the MailBox as a MailAddress for the
        /// Reply-To, To, Cc and Bcc lists.
        /// </summary>
        private static MailAddress CreateMailAddress( ParenthesesTreeElement element )
        {
            if ( element.Children.TrueForAll( x => x.IsNIL() ) )
                return null;            

            string name = Decode( element.GetChildValue( 0 ) );
            string host = Decode( element.GetChildValue( 2 ) );
            string domain = Decode( element.GetChildValue( 3 ) );

            return MailBox.CreateWithoutValidation( host + "@" + domain, name );            
        }

        /// <summary>
        /// Every subject and name field is decoded here, so a change affects all of them at once.
        /// </summary>
        private static string Decode( string s )
        {            
            return Mail.Headers.HeaderDecoder.Decode( s );
        }
    }
}
