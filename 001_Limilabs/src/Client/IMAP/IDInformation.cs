/*
 * Carries the client identity sent with the IMAP ID command. The constructor fills default name,
 * vendor and contact values plus a version read from the assembly. Callers may overwrite any of
 * them, and Render writes the four name/value pairs as one parenthesized list.
 */
using System;
using Limilabs.Infrastructure;
using Limilabs.Parsers;

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// IMAP ID information.
    /// </summary>
    [Serializable]
    public class IDInformation
    {
        internal IDInformation()
        {
            // Any failure while reading the assembly version falls back to a fixed version string
            // instead of breaking construction.
            try
            {
                Version = Reflector.GetAssembly().GetName().Version.ToString();
            }
            catch
            {
                Version = "3";
            }

            Name = "Mail.dll";
            Vendor = "www.mailcomponent.example";
            Contact = "support@mailcomponent.example";
        }

        /// <summary>
        /// Name. Default value: Mail.dll.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Version. Default value: current assembly version.
        /// </summary>
        public String Version { get; set; }
        
        /// <summary>
        /// Vendor. Default value: www.mailcomponent.example.
        /// </summary>
        public String Vendor { get; set; }
        
        /// <summary>
        /// Contact. Default value: support@mailcomponent.example.
        /// </summary>
        public String Contact { get; set; }
        internal string Render()
        {
            return string.Format( "(\"name\" \"{0}\" \"version\" \"{1}\" \"vendor\" \"{2}\" \"contact\" \"{3}\")", 
                EncodeParameter(Name ), EncodeParameter(Version ), EncodeParameter(Vendor ), EncodeParameter(Contact));
        }

        /// <summary>
        /// Quotes are escaped before the IMAP UTF-7 encoding, so each value stays inside the double
        /// quotes that Render puts around it.
        /// </summary>
        private static string EncodeParameter( string folder )
        {
            Encoding2.ImapUTF7 converter = new Encoding2.ImapUTF7();
            return converter.Encode( Quotes.Escape( folder ) );
        }
    }
}
