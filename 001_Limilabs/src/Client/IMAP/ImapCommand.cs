/*
 * Collects the parts of one IMAP command in the order they are added. The factory keeps command
 * words as raw text and turns parameters into raw, quoted or literal parts, and the given encoding
 * decides the bytes of literals.
 */
using System.Collections.Generic;
using System.Text;
using Limilabs.Client.IMAP.Infrastructure;

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// Single imap command.
    /// </summary>
    public class ImapCommand
    {
        private readonly CommandPartFactory _f;

        internal List<CommandPart> Parts = new List<CommandPart>();

        internal ImapCommand( Encoding encoding )
        {
            _f = new CommandPartFactory( encoding );
        }

        internal void AddCommand( string text )
        {
            Parts.Add( _f.Command( text ) );
        }

        internal void AddParameter( string text )
        {
            Parts.Add( _f.Parameter( text ) );
        }
    }
}
