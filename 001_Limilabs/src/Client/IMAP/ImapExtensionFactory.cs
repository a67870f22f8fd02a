/*
 * Turns one capability token from the server into an ImapExtension. Parse splits off the name and
 * any parameter, and CreateByName picks the AUTH, THREAD or SORT subclass by case-insensitive
 * name, or a plain ImapExtension otherwise.
 */
using System;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP
{
    internal class ImapExtensionFactory
    {
        private ImapExtension CreateByName( string name )
        {
            if ( CaseInsensitive.AreEqual( name, "AUTH" ) )
                return new ImapAuthExtension();

            if ( CaseInsensitive.AreEqual( name, "THREAD" ) )
                return new ImapThreadExtension();

            if ( CaseInsensitive.AreEqual( name, "SORT" ) )
                return new ImapSortExtension();

            return new ImapExtension( name );
        }

        public ImapExtension Parse( string line )
        {
            string name;
            string paramater;

            // SORT is not split on '=' and all text after it is kept, so SORT=DISPLAY passes
            // =DISPLAY and a bare SORT passes an empty string.
            if ( line.StartsWith("SORT") )
            {
                name = "SORT";
                paramater = line.Substring( name.Length );
            }
            else
            {
                // AUTH=PLAIN gives name AUTH and parameter PLAIN, while IDLE has no '=', so the
                // parameter is null and Parse is skipped.
                string[] tmp = line.Split( new[] { '=' }, 2 );

                name = tmp[0]; 
                paramater = tmp.Length == 2 ? tmp[1] : null;
            }

            ImapExtension result = CreateByName( name );

            if ( paramater != null )
            {
                result.Parse( paramater );
            }

            return result;
        }
    }
}
