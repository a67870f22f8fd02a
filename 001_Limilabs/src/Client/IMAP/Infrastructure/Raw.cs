using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP.Infrastructure
{
    /// <summary>
    /// Part of a command which does not require transformation (no extra plus sign, no literal count).
    /// A regular new line means end of a command.
    /// Raw format: 
    /// tag command\r\n
    /// </summary>
    class Raw : CommandPart
    {
        public string Text { get; private set; }

        /// <summary>
        /// Raw text is sent unchanged, so it must be non-empty ASCII. The factory quotes text or
        /// switches to a literal before it gets here.
        /// </summary>
        public Raw( string text )
        {
            Argument.IsNotNullNorEmpty( text, "Text" );

            Argument.Is( text.IsASCII(), "Text must contain only ASCII characters." );

            Text = text;
        }
    }
}
