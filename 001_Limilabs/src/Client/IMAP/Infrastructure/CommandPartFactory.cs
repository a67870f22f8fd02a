/*
 * Decides how text is written into an IMAP command. Command words must be ASCII and stay raw. Each
 * parameter becomes a literal of encoded bytes, a quoted string or raw text, depending on the
 * characters it contains.
 */
using System.Text;
using Limilabs.Infrastructure;
using Limilabs.Parsers;

namespace Limilabs.Client.IMAP.Infrastructure
{
    /// <summary>
    /// Part is a piece of imap command.
    /// </summary>
    class CommandPartFactory
    {
        private readonly Encoding _encoding;
        public bool UseLiteralOnQuotes { get; set; }

        public CommandPartFactory( Encoding encoding )
        {
            _encoding = encoding;
            // With this on, any parameter containing a double quote is sent as a literal instead
            // of being escaped inside quotes.
            UseLiteralOnQuotes = true;
        }

        /// <summary>
        /// Command part.
        /// </summary>
        public CommandPart Command( string text )
        {
            Argument.IsNotNull( text, "Text" );
            
            Argument.Is( text.IsASCII(), "Text must contain only ASCII characters." );
            
            return new Raw( text );
        }

        /// <summary>
        /// Command parameter.
        /// </summary>
        public CommandPart Parameter( string text )
        {
            Argument.IsNotNull( text, "text" );

            // Literal cases are checked first: non-ASCII text, CR or LF, or a quote while
            // UseLiteralOnQuotes is set. For example, a folder name with an accented letter is
            // sent as bytes in the constructor's encoding.
            if ( !text.IsASCII() || HasNewLine( text ) || ( HasQuotes( text ) && UseLiteralOnQuotes ) )
                return new Literal( _encoding.GetBytes( text ) );

            // Quoting also covers the empty string, producing "" so that Raw's non-empty rule
            // holds; My Folder becomes "My Folder" while INBOX stays raw.
            if ( NeedsQuotes( text ) )
                text = "\"" + Quotes.Escape( text ) + "\"";

            return new Raw( text );
        }

        private static bool NeedsQuotes( string text )
        {
            return string.IsNullOrEmpty( text ) ||
                   HasWhiteSpace( text ) ||
                   HasQuotes( text ) ||
                   HasParentheses( text ) ||
                   HasCurly( text ) ||
                   text.Contains( "*" ) ||
                   text.Contains( "%" );
        }

        private static bool HasCurly( string text )
        {
            return text.Contains( "{" ) || text.Contains( "}" );
        }

        private static bool HasWhiteSpace( string text )
        {
            return text.Contains( " " ) || text.Contains( "\t" );
        }

        private static bool HasParentheses( string text )
        {
            return text.Contains( "(" ) || text.Contains( ")" );
        }

        private static bool HasNewLine( string text )
        {
            return text.Contains( "\r" ) || text.Contains( "\n" );
        }

        private static bool HasQuotes( string text )
        {
            return text.Contains( "\"" );
        }
    }
}
