using System;
using System.IO;
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;
using Limilabs.Mail;

namespace Limilabs.Client {
    /// <summary>
    ///   INetworkStream reader with logging to Email.Log.
    /// </summary>
    internal class NetworkStreamReader {
        private readonly Stream _stream;

        /// <summary>
        ///   Initializes a new instance of the <see cref = "NetworkStreamReader" /> class.
        /// </summary>
        /// <param name = "stream">The stream.</param>
        public NetworkStreamReader(Stream stream) {
            _stream = stream;
        }

        /// <summary>
        ///   Reads the line.
        /// </summary>
        /// <returns></returns>
        public string ReadLineCRLF() {
            string line;
            try {
                // Some servers return chars > 127, so Windows-1252 is used instead of ASCII.
                var data = new BinaryLineReader(_stream).ReadLineCRLF();
                line = CommonEncodings.Windows1252.GetString(data);
                Log.WriteLine("S: " + line);
            }
            catch (Exception error) {
                // Any read or decode failure is wrapped, so callers only need to handle
                // ServerException.
                throw new ServerException(error.Message, error);
            }

            // A null line means the stream ended, which is reported as the server closing the
            // connection.
            if (line == null)
                throw new ServerException("Server closed the connection.");

            return line;
        }

        /// <summary>
        ///   Reads the bytes.
        /// </summary>
        /// <param name = "count">The count.</param>
        /// <returns></returns>
        public byte[] ReadBytes(int count) {
            try {
                byte[] data = new NetworkBinaryReader(_stream).ReadBytes(count);
                // The bytes are converted to text only when logging is on, which saves the cost
                // otherwise.
                if (Log.Enabled)
                    Log.WriteLine("S: " + CommonEncodings.Windows1252.GetString(data));
                return data;
            }
            catch (Exception error) {
                throw new ServerException(error.Message, error);
            }
        }
    }
}
