using System;
using System.Collections.Generic;

namespace Limilabs.Client.POP3
{
    /// <summary>Defines SASL (Simple Authentication and Security Layer) capability.</summary>
    [Serializable]
    public class Pop3SaslExtension : Pop3Extension
    {
        /// <summary>Gets list of support authentication methods.</summary>
        public List<Pop3AuthenticationMethod> Methods { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="Pop3SaslExtension" /> class.</summary>
        internal Pop3SaslExtension()
            : base("SASL")
        {
            Methods = new List<Pop3AuthenticationMethod>();
        }

        internal override void Parse(string value)
        {
            // Adds one method per space-separated name. Consecutive spaces produce empty names.
            foreach (string method in value.Split(' '))
                Methods.Add(new Pop3AuthenticationMethod(method));
        }
    }
}
