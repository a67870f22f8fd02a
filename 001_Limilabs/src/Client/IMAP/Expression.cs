using System;
using Limilabs.Client.IMAP.Criteria;

// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP
// ReSharper restore CheckNamespace
{
    ///<summary>
    /// Factory for building IMAP search queries.
    ///</summary>
    public static class Expression
    {
        ///<summary>
        /// Creates criterion that matches all messages.
        ///</summary>
        public static ICriterion All()
        {
            return new AllCriterion();
        }

        ///<summary>
        /// Creates criterion that matches messages with given subject.
        ///</summary>
        ///<param name="subject">Text to search for in subject.</param>
        public static ICriterion Subject(string subject)
        {
            return new SubjectCriterion(subject);
        }

        ///<summary>
        /// Creates criterion that matches when all criterions are met.
        ///</summary>
        public static ICriterion And(params ICriterion[] criterions)
        {
            // An And with no criteria renders nothing.
            return new AndCriterion(criterions);
        }

        ///<summary>
        /// Creates criterion that matches when one of criterions are met.
        ///</summary>
        public static ICriterion Or(ICriterion first, ICriterion second)
        {
            return new OrCriterion(first, second);
        }

        ///<summary>
        /// Creates criterion that matches messages in UID range.
        ///</summary>
        public static ICriterion UID(Range range)
        {
            return new UIDCriterion(range);
        }

        ///<summary>
        /// Creates criterion that matches messages from.
        ///</summary>
        ///<param name="from">Text to search for in from field.</param>
        public static ICriterion From(string from)
        {
            return new FromCriterion(from);
        }

        ///<summary>
        /// Creates criterion that matches messages to.
        ///</summary>
        ///<param name="to">Text to search for in to field.</param>
        public static ICriterion To(string to)
        {
            return new ToCriterion(to);
        }

        ///<summary>
        /// Creates criterion that matches messages cc.
        ///</summary>
        ///<param name="cc">Text to search for in cc field.</param>
        public static ICriterion Cc(string cc)
        {
            return new CcCriterion(cc);
        }

        ///<summary>
        /// Creates criterion that matches messages bcc.
        ///</summary>
        ///<param name="bcc">Text to search for in bcc field.</param>
        public static ICriterion Bcc(string bcc)
        {
            return new BccCriterion(bcc);
        }

        ///<summary>
        /// Creates criterion that matches when criterion is not met.
        ///</summary>
        public static ICriterion Not(ICriterion criterion)
        {
            return new NotCriterion(criterion);
        }

        ///<summary>
        /// Creates criterion that matches messages with flag.
        ///</summary>
        ///<param name="flag">Flag to search for.</param>
        public static ICriterion HasFlag(Flag flag)
        {
            return new HasFlagCriterion(flag);
        }

        ///<summary>
        /// Creates criterion that matches messages that have text somewhere in the body.
        ///</summary>
        ///<param name="text">Text to search for in the body.</param>
        public static ICriterion Body(string text)
        {
            return new BodyCriterion(text);
        }

        ///<summary>
        /// Creates criterion that matches messages that have text somewhere in the mail. 
        ///</summary>
        ///<param name="text">Text to search for in the mail.</param>
        public static ICriterion Text(string text)
        {
       
            return new TextCriterion(text);
        }

        ///<summary>
        /// Creates criterion that matches given size.
        ///</summary>
        ///<param name="largerThan">Number of bytes.</param>
        public static ICriterion Larger(long largerThan)
        {
            return new LargerCriterion(largerThan);
        }

        ///<summary>
        /// Creates criterion that matches given size.
        ///</summary>
        ///<param name="smallerThan">Number of bytes.</param>
        public static ICriterion Smaller(long smallerThan)
        {
            return new SmallerCriterion(smallerThan);
        }

        ///<summary>
        /// Creates criterion that matches given date (date part only).
        ///</summary>
        ///<param name="dateTime">DateTime to filter.</param>
        public static ICriterion On(DateTime dateTime)
        {
            return new DateCriterion("ON", dateTime);
        }

        ///<summary>
        /// Creates criterion that matches given date when send (date part only).
        ///</summary>
        ///<param name="dateTime">DateTime to filter.</param>
        public static ICriterion SentOn(DateTime dateTime)
        {
            return new DateCriterion("SENTON", dateTime);
        }

        ///<summary>
        /// Creates criterion that matches date before given date (date part only).
        ///</summary>
        ///<param name="dateTime">DateTime to filter.</param>
        public static ICriterion Before(DateTime dateTime)
        {
            return new DateCriterion("BEFORE", dateTime);
        }

        ///<summary>
        /// Creates criterion that matches date when sent before given date (date part only).
        ///</summary>
        ///<param name="dateTime">DateTime to filter.</param>
        public static ICriterion SentBefore(DateTime dateTime)
        {
            return new DateCriterion("SENTBEFORE", dateTime);
        }

        ///<summary>
        /// Creates criterion that matches date after given date (date part only).
        ///</summary>
        ///<param name="dateTime">DateTime to filter.</param>
        public static ICriterion Since(DateTime dateTime)
        {
            return new DateCriterion("SINCE", dateTime);
        }

        ///<summary>
        /// Creates criterion that matches date when sent after given date (date part only).
        ///</summary>
        ///<param name="dateTime">DateTime to filter.</param>
        public static ICriterion SentSince(DateTime dateTime)
        {
            return new DateCriterion("SENTSINCE", dateTime);
        }

        ///<summary>
        /// Creates criterion that matches header field.
        ///</summary>
        ///<param name="header">Name of the header field to match.</param>
        ///<param name="value">String value to search for.</param>
        public static ICriterion Header(string header, string value)
        {
            return new HeaderCriterion(header, value);
        }

        ///<summary>
        /// Creates criterion that matches if header field exists.
        ///</summary>
        ///<param name="header">Name of the header field to check for.</param>
        public static ICriterion HasHeader(string header)
        {
            // An empty value matches any message that has the header.
            return Header(header, "");
        }

        ///<summary>
        /// Creates criterion that matches given keyword.
        ///</summary>
        ///<param name="keyword">Keyworkd to search for.</param>
        public static ICriterion HasKeyword(string keyword)
        {
            // Keywords are user-defined flags, so they use KEYWORD rather than a system flag name.
            return new KeyValueCriterion("KEYWORD", keyword);
        }

        #region GMail

        ///<summary>
        /// Finds message with particular message id (works only on GMail).
        ///</summary>
        ///<param name="messageId">Message id.</param>
        public static ICriterion GmailMessageId(string messageId)
        {
            // Gmail extension key; the value is rendered through KeyValueCriterion.
            return new KeyValueCriterion("X-GM-MSGID", messageId);
        }

        ///<summary>
        /// Finds message in particular thread id (works only on GMail).
        /// Google Mail is a conversation-based email service.
        /// You can use Gmail-specific IMAP extensions to read the thread ID for a message.
        ///</summary>
        ///<param name="threadId">Thread Id.</param>
        public static ICriterion GmailThreadId(string threadId)
        {
            return new KeyValueCriterion("X-GM-THRID", threadId);
        }

        ///<summary>
        /// Gmail-specific IMAP extension. Can be used to search for mail like in Gmail interface(works only on GMail).
        /// See: https://developers.google.com/google-apps/gmail/imap_extensions
        ///</summary>
        ///<param name="search">Raw search query.</param>
        public static ICriterion GmailRawSearch(string search)
        {
            return new KeyValueCriterion("X-GM-RAW", search);
        }

        /// <summary>
        /// Searches for label assigned to particular message (works only on GMail).
        /// Google Mail has labels instead of folders. Multiple labels can be assigned to one message.
        /// </summary>
        /// <param name="label">Gmail label (folder).</param>
        public static ICriterion GmailLabel(string label)
        {
            return new KeyValueCriterion("X-GM-LABELS", label);
        }

        #endregion


        ///<summary>
        /// Creates criterion that matches given message id.
        ///</summary>
        ///<param name="messageId">Message id.</param>
        public static ICriterion MessageId(string messageId)
        {
            // Searches the Message-ID header as a substring through HEADER.
            return Header("message-id", messageId);
        }
    }
}
