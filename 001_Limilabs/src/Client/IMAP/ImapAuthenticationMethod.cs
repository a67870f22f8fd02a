/*
 * Lists named authentication mechanisms, each a shared static instance holding the mechanism name
 * as servers spell it, such as CRAM-MD5.
 */
using System;
using Limilabs.Mail;

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// Imap authetication method. Extend this list when necessary.
    /// </summary>
    [Serializable]
    public class ImapAuthenticationMethod : BasicConstant 
    {
        /// <summary>
        /// The constructor is internal, so outside code uses the static instances, while
        /// ImapAuthExtension creates new ones from capability text such as PLAIN.
        /// </summary>
        internal ImapAuthenticationMethod( string name )
            : base( name )
        {
        }
        
        public static ImapAuthenticationMethod Login
            = new ImapAuthenticationMethod( "LOGIN" );

        public static ImapAuthenticationMethod Plain
            = new ImapAuthenticationMethod( "PLAIN" );

        public static ImapAuthenticationMethod CramMD5
            = new ImapAuthenticationMethod( "CRAM-MD5" );

        public static ImapAuthenticationMethod DigestMD5
            = new ImapAuthenticationMethod( "DIGEST-MD5" );

        public static ImapAuthenticationMethod XOAuth
            = new ImapAuthenticationMethod( "XOAUTH" );

        public static ImapAuthenticationMethod NTLM
            = new ImapAuthenticationMethod( "NTLM" );
    }
}
