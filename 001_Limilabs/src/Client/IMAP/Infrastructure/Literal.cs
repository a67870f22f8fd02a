using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP.Infrastructure
{
    /// <summary>
    /// Special substring type. Server sends {ppp} before sending new line
    /// with ppp octets embedded in client's command.
    /// Example:
    /// 001 LOGIN{5}
    /// ~ Server
    /// {ppp}user secret
    /// </summary>
    class Literal : CommandPart
    {
        public byte[] Bytes { get; private set; }

        /// <summary>
        /// The bytes are already encoded, so the announced count is the byte length, not the
        /// character count.
        /// </summary>
        public Literal( byte[] bytes )
        {
            Argument.IsNotNull( bytes, "bytes" );

            Bytes = bytes;
        }
        
        /// <summary>
        /// Creates size=xxx command.
        /// 068 APPEND {342}
        /// </summary>
        public string GetLiteralCount()
        {
            // 342 bytes give "{342}". The doubled braces are string.Format escapes.
            return string.Format( "{{{0}}}", Bytes.Length );
        }
    }
}
