/*
 * Reads a POP3 multi-line reply: a status line parsed by an inner Pop3Response, followed, only
 * when the status is positive, by body lines up to a line holding a single dot. Body lines are
 * joined with CRLF and then dot-unstuffed, and GetLineList splits the result back into lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Limilabs.Client.POP3
{
    public class Pop3MultiLineResponse
    {
        readonly Pop3Response _response;

        public Pop3ResponseStatus Status
        {
            get { return _response.Status; }
        }

        public string Message
        {
            get { return _response.Message; }
        }

        public string MultiLineMessage { get; private set; }

        private void SetMessage(string multiLineResponse)
        {
            // Removes the extra leading dot that follows a line break, so "a\r\n..b\r\n" becomes
            // "a\r\n.b\r\n".
            MultiLineMessage = multiLineResponse.Replace("\r\n..", "\r\n.");
        }

        internal Pop3MultiLineResponse()
        {            
            _response = new Pop3Response();
        }

        /// <summary>
        /// Returns all lines of the multi-line message.
        /// </summary>
        public List<string> GetLineList()
        {
            var stringReader = new StringReader(MultiLineMessage);

            var lines = new List<string>();

            string line;
            while ((line = stringReader.ReadLine()) != null)
            {
                lines.Add(line);
            }

            return lines;
        }

        internal void Read(Stream stream)
        {
            _response.Read(stream);
            
            // A negative reply has no body, so reading one here would wait for lines that never
            // come.
            if (_response.Status == Pop3ResponseStatus.Positive)
                SetMessage(ReceiveMultiLine(new NetworkStreamReader(stream)));
        }

        /// <summary>
        /// Receives long messages
        /// </summary>
        /// <param name="reader">Reader.</param>
        static string ReceiveMultiLine(NetworkStreamReader reader)
        {
            var sb = new StringBuilder(2048);

            try
            {
                while (true)
                {
                    string part = reader.ReadLineCRLF();

                    // A line holding only "." ends the body and is not included in the result.
                    if (part == ".")
                        break;

                    sb.Append(part);
                    sb.Append("\r\n");
                }
            }
            catch(Exception e)
            {
                throw new ServerException(e.Message, e);
            }

            return sb.ToString();
        }

        public override string ToString()
        {
            return Message;
        }
    }
}
