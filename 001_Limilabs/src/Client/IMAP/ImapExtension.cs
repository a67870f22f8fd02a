using System;
using Limilabs.Infrastructure;
using Limilabs.Mail;

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// Common imap extensions. Extend this list when necessary.
    /// </summary>
    [Serializable]
    public class ImapExtension : BasicConstant
    {
        /// <summary>
        /// name is the capability token as the server advertises it. Sort and Auth below are
        /// subclass instances, so their own Parse overrides apply to them.
        /// </summary>
        internal ImapExtension( string name )
            : base( name )
        {
        }

        /// <summary>
        /// Plain extensions take no parameter, so this does nothing. Subclasses override it to keep
        /// the text after "=" (or after "SORT"). ImapExtensionFactory calls it only when a
        /// parameter exists.
        /// </summary>
        internal virtual void Parse( string value )
        {
        }

        #region Constants
        /// <summary>
        /// IMAP4rev1
        /// </summary>
        public static ImapExtension IMAP4rev1 = new ImapExtension( "IMAP4rev1" );

        /// <summary>
        /// IDLE
        /// </summary>
        public static ImapExtension Idle = new ImapExtension( "IDLE" );

        /// <summary>
        /// UIDPLUS
        /// </summary>
        public static ImapExtension UniqueIdPlus = new ImapExtension( "UIDPLUS" );

        /// <summary>
        /// XLIST
        /// </summary>
        public static ImapExtension XList = new ImapExtension( "XLIST" );

        /// <summary>
        /// SORT
        /// </summary>
        public static ImapExtension Sort = new ImapSortExtension();
        
        /// <summary>
        /// AUTH
        /// </summary>
        public static ImapExtension Auth = new ImapAuthExtension();

        /// <summary>
        /// STARTTLS
        /// </summary>
        public static ImapExtension StartTLS = new ImapExtension( "STARTTLS" );

        /// <summary>
        /// LOGINDISABLED
        /// </summary>
        public static ImapExtension LoginDisabled = new ImapExtension( "LOGINDISABLED" );

        /// <summary>
        /// X-GM-EXT-1
        /// </summary>
        public static ImapExtension XGMailExtensions1 = new ImapExtension("X-GM-EXT-1");

        /// <summary>
        /// COMPRESS
        /// </summary>
        internal static ImapExtension Compress = new ImapExtension("COMPRESS");

        /// <summary>
        /// NAMESPACE
        /// </summary>
        public static ImapExtension Namespace = new ImapExtension("NAMESPACE");

        /// <summary>
        /// QUOTA
        /// </summary>
        public static ImapExtension Quota = new ImapExtension("QUOTA");

        /// <summary>
        /// ID
        /// </summary>
        public static ImapExtension ID = new ImapExtension("ID");

        /// <summary>
        /// SASL-IR
        /// </summary>
        public static ImapExtension SASLIR = new ImapExtension("SASL-IR");

        /// <summary>
        /// SPECIAL-USE
        /// </summary>
        public static ImapExtension SpecialUse = new ImapExtension("SPECIAL-USE");
        #endregion
    }
}
