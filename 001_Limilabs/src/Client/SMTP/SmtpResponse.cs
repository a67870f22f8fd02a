using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Limilabs.Client.SMTP
{
    /// <summary>
    /// Smtp response.
    /// </summary>
    public class SmtpResponse
    {
        // Examples:

        // Command Ok With Multi Line Response:
        // '250-aspmx.l.google.com at your service',
        // '250-SIZE 35651584'...
        // '250 STARTTLS'

        // Command Ok With Single Line Response:
        // '250 OK id=10mqW1-0005FB-Hb'

        // Command not OK
        // '530 5.7.1 Must issue a STARTTLS command first. hq3sm1168994eeb.37'

        /// <summary>
        /// Is positive. 
        /// </summary>
        public bool IsPositive
        {
            // 2xx and 3xx both count as positive; for example, 354 after DATA means "send the
            // data".
            get { return (200 <= Code && Code < 400); }
        }

        /// <summary>
        /// Code.
        /// </summary>
        public int Code { get; private set; }

        /// <summary>
        /// Lines.
        /// </summary>
        public List<string> Lines { get; private set; }
        
        /// <summary>
        /// Message.
        /// </summary>
        public string Message
        {
            // Only the first line's text, with the code removed. It is empty when there are no
            // lines.
            get { return Lines.Count == 0 ? "" : Lines[0]; }
        }

        internal SmtpResponse()
        {
            Lines = new List<string>();
        }

        internal void Read(Stream stream)
        {
            var reader = new NetworkStreamReader(stream);
            var lines = new List<string>();

            string line;
            do
            {
                line = reader.ReadLineCRLF();
                lines.Add(line);
            } while (!IsEndLine(line));

            Parse(lines);
        }

        static bool IsEndLine(string line)
        {
            // "250 OK" ends the reply and "250-SIZE" continues it. A bare "250" of three
            // characters also ends it.
            return line.Length == 3 || (line.Length > 3 && line[3] == ' ');
        }

        void Parse(List<string> response)
        {
            if (response.Count == 0)
            {
                Code = 0;
                return;
            }

            foreach (var l in response)
            {
                var line = ParseLine(l);
                // The last line's code wins; the lines of a multi-line reply share one code.
                Code = line.Code;
                Lines.Add(line.Message);
            }
        }

        internal static Line ParseLine(string line)
        {
            if (string.IsNullOrEmpty(line))
                return new Line(0, line);

            if (line.Length < 3)
                return new Line(0, line);

            // A bare code such as "250" is a whole reply line with empty text.
            if (line.Length > 3 && line[3] != ' ' && line[3] != '-')
                return new Line(0, line);

            try
            {
                // Substring(4) drops the code and the separator, e.g. "250-SIZE 35651584" becomes
                // code 250 and "SIZE 35651584".
                return new Line(int.Parse(line.Substring(0, 3), CultureInfo.InvariantCulture), line.Length > 3 ? line.Substring(4) : "");
            }
            catch
            {
                return new Line(0, line);
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/>
        /// </summary>
        /// <returns>A <see cref="System.String"/></returns>
        public override string ToString()
        {
            return LinesAsString();
        }

        internal string LinesAsString()
        {
            return string.Join("\r\n", Lines.ToArray());
        }

        internal class Line
        {
            public int Code { get; private set; }
            public string Message { get; private set; }

            public Line(int code, string message)
            {
                Code = code;
                Message = message;
            }
        }
    }
}
