/*
 * Named constants for SMTP EHLO keywords. SIZE and AUTH come from subclasses that also parse the
 * keyword's arguments, and the factory creates fresh instances the same way for each line a server
 * sends.
 */
using System;
using Limilabs.Mail;

namespace Limilabs.Client.SMTP
{
    /// <summary>Defines set of commands that server supports.</summary>
    [Serializable]
    public class SmtpExtension : BasicConstant
    {
        #region Members

        /// <summary>STARTTLS</summary>
        public static SmtpExtension StartTLS = new SmtpExtension("STARTTLS");
        /// <summary>SIZE</summary>
        public static SmtpExtension Size = new SmtpSizeExtension();
        /// <summary>AUTH</summary>
        public static SmtpExtension Auth = new SmtpAuthExtension();
        /// <summary>PIPELINING</summary>
        public static SmtpExtension Pipelining = new SmtpExtension("PIPELINING");

        #endregion

        internal SmtpExtension(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Plain keywords carry no arguments to keep, so the base parse does nothing and subclasses
        /// override it.
        /// </summary>
        internal virtual void Parse(string value)
        {
        }
    }
}
