using System;
using Limilabs.Mail;

namespace Limilabs.Client.POP3
{
    /// <summary>Defines set of commands supported by pop3 server.</summary>
    [Serializable]
    public class Pop3Extension : BasicConstant
    {
        #region Members

        /// <summary>Capability STLS - start tls</summary>
        public static Pop3Extension STLS = new Pop3Extension("STLS");
        /// <summary>Capability UIDL - get unique ids from server</summary>
        public static Pop3Extension UIDL = new Pop3Extension("UIDL");
        /// <summary>Capability TOP - retrieve top of mime message</summary>
        public static Pop3Extension Top = new Pop3Extension("TOP");
        /// <summary>Capability LOGIN-DELAY</summary>
        public static Pop3Extension LoginDelay =  new Pop3LoginDelayExtension();
        /// <summary>Capability SASL</summary>
        public static Pop3Extension Sasl = new Pop3SaslExtension();
        /// <summary>Capability USER</summary>
        public static Pop3Extension User = new Pop3Extension("USER");

        #endregion

        /// <summary>
        /// Names other than the predefined ones are created by the factory from server responses.
        /// </summary>
        internal Pop3Extension(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Plain capabilities ignore any parameter. Subclasses override this to read theirs.
        /// </summary>
        internal virtual void Parse(string value)
        {
        }
    }
}
