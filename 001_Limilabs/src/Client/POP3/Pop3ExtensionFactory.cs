/*
 * Turns one capability line from a POP3 server into a Pop3Extension: the first word picks the
 * type, and the rest is handed to it to parse.
 */
using Limilabs.Infrastructure;

namespace Limilabs.Client.POP3
{
    class Pop3ExtensionFactory
    {
        Pop3Extension CreateByName(string name)
        {
            if (CaseInsensitive.AreEqual(name, "LOGIN-DELAY"))
                return new Pop3LoginDelayExtension();
            if (CaseInsensitive.AreEqual(name, "SASL"))
                return new Pop3SaslExtension();

            // Names with no special parsing, like "UIDL", become plain extensions.
            return new Pop3Extension(name);
        }

        public Pop3Extension Parse(string line)
        {
            // Splits at the first space only, so "SASL PLAIN CRAM-MD5" gives name "SASL" and value
            // "PLAIN CRAM-MD5".
            string[] data = line.Split(new[] {' '}, 2);
            string name = data[0];
            string value = data.Length == 2 ? data[1] : null;

            Pop3Extension ext = CreateByName(name);
            // A line with no value, such as "TOP", skips Parse entirely.
            if (value != null)
                ext.Parse(value);
            return ext;
        }
    }
}
