/*
 * Reads one CRLF-terminated POP3 reply line and classifies it as Positive, Negative or Error,
 * keeping the text after the status marker as Message. "+OK" and "-ERR" are checked before the
 * bare "+" and "-" so the longer marker is removed whole; for example "+OK 2 320" gives Positive
 * with message "2 320". A line with any other start is kept whole with status Error.
 */
using System.IO;

namespace Limilabs.Client.POP3
{
    public class Pop3Response
    {
        const string _plusResponse = "+";
        const string _plusOkResponse = "+OK";
        const string _minusResponse = "-";
        const string _minusErrResponse = "-ERR";

        internal Pop3Response()
        {            
        }
        public Pop3ResponseStatus Status { get; private set; }
        public string Message { get; private set; }

        internal void Read(Stream stream)
        {
            string response = new NetworkStreamReader(stream).ReadLineCRLF();

            if(response.StartsWith(_plusOkResponse))
                Initialize(Pop3ResponseStatus.Positive, TrimOneSpaceAtStart(response.Substring(_plusOkResponse.Length)));
            else
            if(response.StartsWith(_plusResponse))
                Initialize(Pop3ResponseStatus.Positive, TrimOneSpaceAtStart(response.Substring(_plusResponse.Length)));
            else
            if (response.StartsWith(_minusErrResponse))
                Initialize(Pop3ResponseStatus.Negative, TrimOneSpaceAtStart(response.Substring(_minusErrResponse.Length)));
            else
            if (response.StartsWith(_minusResponse))
                Initialize(Pop3ResponseStatus.Negative, TrimOneSpaceAtStart(response.Substring(_minusResponse.Length)));
            else
                Initialize(Pop3ResponseStatus.Error, response);
        }

        /// <summary>
        /// Removes a single leading space only, so "+OK  x" leaves " x".
        /// </summary>
        static string TrimOneSpaceAtStart(string text)
        {
            if (text.StartsWith(" "))
                return text.Substring(1);

            return text;
        }

        void Initialize(Pop3ResponseStatus status, string message)
        {
            Status = status;
            Message = message;
        }

        public override string ToString()
        {
            return Message;
        }

    }
}
