/*
 * Turns one EHLO capability line into an SmtpExtension, choosing the SIZE or AUTH subclass by a
 * case-insensitive name check.
 */
using Limilabs.Infrastructure;

namespace Limilabs.Client.SMTP
{
    class SmtpExtensionFactory
    {
        SmtpExtension CreateByName(string name)
        {
            if (CaseInsensitive.AreEqual(name, "SIZE"))
                return new SmtpSizeExtension();
            if (CaseInsensitive.AreEqual(name, "AUTH"))
                return new SmtpAuthExtension();

            return new SmtpExtension(name);
        }

        public SmtpExtension Parse(string line)
        {
            string[] data = line.Split(new[] {' '}, 2);
            string name = data[0];
            string value = data.Length == 2 ? data[1] : null;

            SmtpExtension ext = CreateByName(name);
            // Called even when no value follows the name, so every Parse override must accept
            // null; SmtpSizeExtension then leaves its Value null.
            ext.Parse(value);
            return ext;
        }
    }
}
