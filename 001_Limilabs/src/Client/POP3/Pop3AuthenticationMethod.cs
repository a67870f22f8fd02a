/*
 * Named constants for POP3 authentication mechanisms, each built by passing its protocol keyword
 * to BasicConstant. The internal constructor also lets parsing code wrap any name a server
 * advertises, such as each word of a SASL capability line.
 */
using System;
using Limilabs.Mail;

namespace Limilabs.Client.POP3
{
    /// <summary>Defines set of authentication methods supported by pop3 server.</summary>
    [Serializable]
    public class Pop3AuthenticationMethod : BasicConstant
    {
        #region Members

        /// <summary>USER</summary>
        public static Pop3AuthenticationMethod UserPass = new Pop3AuthenticationMethod("USER");
        /// <summary>PLAIN</summary>
        public static Pop3AuthenticationMethod Plain = new Pop3AuthenticationMethod("PLAIN");
        /// <summary>CRAM-MD5</summary>
        public static Pop3AuthenticationMethod CramMD5 = new Pop3AuthenticationMethod("CRAM-MD5");
        /// <summary>DIGEST-MD5</summary>
        public static Pop3AuthenticationMethod DigestMD5 = new Pop3AuthenticationMethod("DIGEST-MD5");
        /// <summary>NTLM</summary>
        public static Pop3AuthenticationMethod NTLM = new Pop3AuthenticationMethod("NTLM");
        /// <summary>APOP - Post Office Protocol Version 3 (RFC 1939)</summary>
        public static Pop3AuthenticationMethod APOP = new Pop3AuthenticationMethod("APOP");

        #endregion

        /// <summary>
        /// Internal, so outside callers use the static instances. Pop3SaslExtension.Parse calls it
        /// for each advertised method name, and that name may have no matching static field.
        /// </summary>
        internal Pop3AuthenticationMethod(string name)
            : base(name)
        {
        }
    }
}
