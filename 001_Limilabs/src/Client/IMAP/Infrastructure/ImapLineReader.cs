/*
 * Reads one complete server response line and pulls in any literals it announces. When a line ends
 * with {n}, exactly n bytes are read and appended, and reading continues with the next line until
 * a line ends without a literal.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Limilabs.Infrastructure;
using Limilabs.Parsers;

namespace Limilabs.Client.IMAP.Infrastructure
{
    class ImapLineReader
    {
        readonly NetworkStreamReader _reader;
        /// <summary>
        /// RightToLeft makes Match find the last {n} on the line, which is the one announcing the
        /// literal.
        /// </summary>
        static readonly Regex _sizeRegex = new Regex(@"{(?'size'\d+)}", RegexOptions.Compiled | RegexOptions.RightToLeft);

        public ImapLineReader( Stream stream )
        {
            _reader = new NetworkStreamReader( stream );
        }

        /// <summary>
        /// Reads following *server response*:
        /// 1. text;\r\n
        /// 2. text\..\text;\r\n
        /// 3. text;{ppp}\r\n Text... (recursively)
        /// 
        /// Parsing requires on-the-fly resolving strings in curls (literal).
        /// </summary>
        public string ReadLine()
        {
            StringBuilder builder = new StringBuilder();
            ReadLine( builder );
            return builder.ToString();
        }

        void ReadLine( StringBuilder builder )
        {
            string line = _reader.ReadLineCRLF();
            builder.Append( line );
            
            if (line.EndsWith( "}" ))
            {
                int size = GetSizeFromLine( line );
                const int chunkSize = 64 * 1024;
                
                try
                {
                    int remaining = size;
                    while ( remaining > 0 )
                    {
                        int count = Math.Min( remaining, chunkSize );
                        byte[] bytes = _reader.ReadBytes( count );
                        // Bytes are decoded as Windows-1252 and placed straight after the marker
                        // with no line break added. For example, '* 1 FETCH (BODY[] {5}' plus
                        // hello plus ')' gives '* 1 FETCH (BODY[] {5}hello)'.
                        builder.Append( CommonEncodings.Windows1252.GetString( bytes ) );
                        remaining -= count;
                    }
                }
                catch ( Exception e )
                {
                    throw new ServerException( e.Message, e );
                }
                
                ReadLine( builder );
            }
        }

        internal static int GetSizeFromLine( string line )
        {
            // A line ending in '}' without {digits} leaves the group empty, and int.Parse throws
            // FormatException.
            return int.Parse( _sizeRegex.Match( line ).Groups[ "size" ].Value );
        }
    }
}
