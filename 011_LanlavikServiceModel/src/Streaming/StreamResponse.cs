/*
 * Message contract that returns a stream body, with its length and the business result sent as
 * headers. Length is worked out lazily from the stream the first time it is read. Dispose closes
 * the stream and logs communication failures instead of rethrowing them.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Lanlavik.Data;
using Lanlavik.Diagnostics;

namespace Lanlavik.ServiceModel.Streaming
{
    [MessageContract]
    public class StreamResponse : ResponseBase, IDisposable
    {
        /// <summary>
        /// -1 means not yet computed, and setting -1 again forces a recompute on the next read.
        /// </summary>
        private long _length = -1;

        [MessageHeader]
        public long Length
        {
            get
            {
                if (this._length == -1)
                {
                    // A seekable 1024-byte stream caches 1024. A non-seekable network stream
                    // caches 0, and that 0 is then sent as the length.
                    if (this.Stream.CanSeek)
                    {
                        this._length = this.Stream.Length;
                    }
                    else
                    {
                        this._length = 0;
                    }
                }

                return this._length;
            }
            set
            {
                this._length = value;
            }
        }

        [MessageBodyMember]
        public Stream Stream = Stream.Null;

        public void Dispose()
        {
            if (this.Stream != null)
            {
                try
                {
                    this.Stream.Close();
                }
                catch (Exception ex)
                {
                    // Communication failures while closing are only logged. Closes broken during a
                    // socket read are logged at verbose level, and other communication failures at
                    // error level.
                    if (ex is CommunicationObjectAbortedException || ex is CommunicationException)
                    {
                        if (ex.StackTrace != null && ex.StackTrace.Contains("System.ServiceModel.Channels.SocketConnection.Read"))
                        {
                            Trace.Write(ex, TraceLevel.Verbose); // Bruit : Le client a fermé la connexion de la streaming de manière herrent de manière normal
                        }
                        else
                        {
                            Trace.Write(ex, TraceLevel.Error);
                        }
                    }
                    else
                    {
                        // Other exceptions propagate and skip the reset below, so Stream stays
                        // set.
                        throw;
                    }
                }

                // Cleared so that a second Dispose does nothing.
                this.Stream = null;
            }
        }
    }
}
