using System;

namespace Limilabs.Client.SMTP
{
    /// <summary>SIZE extension</summary>
    [Serializable]
    public class SmtpSizeExtension : SmtpExtension
    {
        /// <summary>Gets size limit in kilo bytes, null if not specified.</summary>
        public int? Value { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="SmtpSizeExtension" /> class.</summary>
        internal SmtpSizeExtension()
            : base("SIZE")
        {
        }

        internal override void Parse(string value)
        {
            // SIZE with no number leaves Value null. A number too large for int makes int.Parse
            // throw.
            if (value != null)
                Value = int.Parse(value);
        }
    }
}
