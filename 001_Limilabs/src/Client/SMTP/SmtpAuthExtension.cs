using System;
using System.Collections.Generic;

namespace Limilabs.Client.SMTP
{
    /// <summary>AUTH extension</summary>
    [Serializable]
    public class SmtpAuthExtension : SmtpExtension
    {
        /// <summary>Gets list of supported authentication methods.</summary>
        public List<SmtpAuthenticationMethod> Methods { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="SmtpAuthExtension" /> class.</summary>
        internal SmtpAuthExtension()
            : base("AUTH")
        {
            Methods = new List<SmtpAuthenticationMethod>();
        }

        internal override void Parse(string value)
        {
            // AUTH with no method list leaves Methods empty.
            if (value == null)
                return;

            foreach (string method in value.Split(' '))
                Methods.Add(new SmtpAuthenticationMethod(method));
        }

        /// <summary> True if smtp server supports method. </summary>
        public bool Supports(SmtpAuthenticationMethod method)
        {
            return Methods.Contains(method);
        }
    }
}
