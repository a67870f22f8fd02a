/*
 * Exposes a file held by a SQL Server instance as a forward-only Stream, moving bytes in chunks
 * through the stored procedures IW.ReadFileV2 and IW.WriteFileV2, each called on its own
 * connection to the IW-Master database. The direction is fixed by first use: CanRead holds while
 * nothing has been written and CanWrite while nothing has been read. Read and Write share one
 * lazily allocated array of _bufferSize bytes (65536 by default) that gathers small requests,
 * while requests at least that large go straight to ReadCore or WriteCore. _readPos and _writePos
 * hold server-side offsets and advance only after a stored procedure call succeeds, and Dispose
 * sends any bytes still buffered for writing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Stream pour fichiers via SQL Server
    /// </summary>
    public class FileStreamThroughSqlServer : Stream
    {
        #region Constantes et champs privés
        /// <summary>
        /// Database opened by every ReadCore and WriteCore connection.
        /// </summary>
        private const string _baseName = "IW-Master";
        private string _dataSource;

        private readonly string _path;

        /// <summary>
        /// _bufferReadPos is the next unread byte in _buffer and _bufferReadLen the number of valid
        /// bytes from the last buffered fetch; when they are equal the read buffer is empty.
        /// </summary>
        private int _bufferReadPos;
        private int _bufferReadLen;
        /// <summary>
        /// Number of bytes held in _buffer for writing that have not yet been sent to the server.
        /// </summary>
        private int _bufferWritePos;
        /// <summary>
        /// Chunk size: a read or write of at least this many bytes skips _buffer.
        /// </summary>
        private readonly int _bufferSize;
        /// <summary>
        /// Offset of the next byte ReadCore fetches, which runs ahead of what the caller has
        /// consumed by the unread bytes still in _buffer.
        /// </summary>
        private long _readPos;
        private long _writePos;
        /// <summary>
        /// Allocated on the first buffered read or write and reused for both.
        /// </summary>
        private byte[] _buffer;
        #endregion

        #region Constructeurs
        /// <summary>
        /// Constructeur d'un nouveau Stream
        /// </summary>
        /// <param name="path">Chemin du fichier</param>
        /// <param name="sqlBufferSize">Taille du buffer de transfert</param>
        public FileStreamThroughSqlServer(string path, int sqlBufferSize) : this(null, path, sqlBufferSize) { }

        /// <summary>
        /// Constructeur d'un nouveau Stream
        /// </summary>
        /// <param name="dataSource">Nom de l'instance SQL Server</param>
        /// <param name="path">Chemin du fichier</param>
        /// <param name="sqlBufferSize">Taille du buffer de transfert</param>
        public FileStreamThroughSqlServer(string dataSource, string path, int sqlBufferSize)
        {
            _path = path;
            _bufferSize = sqlBufferSize;
            _readPos = 0;
            _writePos = 0;
            this._dataSource = dataSource;
        }

        /// <summary>
        /// Constructeur d'un nouveau Stream
        /// </summary>
        /// <param name="path">Chemin du fichier</param>
        public FileStreamThroughSqlServer(string path) : this(path, 65536) { }

        /// <summary>
        /// Constructeur d'un nouveau Stream
        /// </summary>
        /// <param name="dataSource">Instance SQL Server</param>
        /// <param name="path">Chemin du fichier</param>
        public FileStreamThroughSqlServer(string dataSource, string path) : this(path)
        {
            // The chained constructor only takes the path (and the 65536 buffer size), so the data
            // source is assigned here afterwards.
            this._dataSource = dataSource;
        }
        #endregion

        #region Implémentation de Stream

        #region Propriétés
        /// <summary>
        /// Instance du serveur SQL Server
        /// </summary>
        public string DataSource
        {
            get
            {
                return _dataSource;
            }

            set
            {
                // Takes effect only while no data source is set and no bytes have moved in either
                // direction; otherwise the assignment is ignored without error.
                if (string.IsNullOrEmpty(_dataSource) && this.CanRead && this.CanWrite)
                {
                    this._dataSource = value;
                }
            }
        }

        /// <summary>
        /// Indique si le stream peut être utilisé en lecture
        /// </summary>
        public override bool CanRead
        {
            // Becomes false as soon as a WriteCore call has moved _writePos above zero.
            get { return (_writePos <= 0); }
        }

        /// <summary>
        /// Indique si la methode Seek peut être utilisé
        /// </summary>
        public override bool CanSeek
        {
            get { return false; }
        }

        /// <summary>
        /// Indique si le stream peut être utilisé en écriture
        /// </summary>
        public override bool CanWrite
        {
            get { return (_readPos <= 0); }
        }

        /// <summary>
        /// Flush
        /// </summary>
        public override void Flush()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Longueur du fichier
        /// </summary>
        public override long Length
        {
            get 
            { 
                // A stream that is read gives the length of the file on the server; one that is
                // written gives the bytes sent to the server so far, as Position does.
                if (CanRead)
                    return new SqlHelper(this.DataSource).GetFileLength(_path);
                return _writePos;
            }
        }

        /// <summary>
        /// Position dans le stream
        /// </summary>
        public override long Position
        {
            get 
            {
                // Counts bytes fetched from the server, including those still unread in _buffer:
                // with the default buffer, Read(buf, 0, 10) on a large file leaves Position at
                // 65536.
                if (CanRead)
                    return _readPos;
                // When writing, only bytes already sent count; bytes still buffered are not
                // included.
                return _writePos;
            }
            set 
            {
                if (CanRead)
                {
                    // Dropping the buffered data makes the next Read fetch from the new offset.
                    _readPos = value;
                    _bufferReadPos = 0;
                    _bufferReadLen = 0;
                }
                else
                    _writePos = value;
            }
        }
        #endregion

        #region Méthodes
        /// <summary>
        /// Lit les données du fichier
        /// </summary>
        /// <param name="buffer">Array de bytes qui doit recevoir les données</param>
        /// <param name="offset">Offset dans le buffer pour commencer à recevoir les données lues</param>
        /// <param name="count">Nombre de bytes à lire</param>
        /// <returns>Retourne le nombre effectif de bytes lus</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer", "Buffer cannot be null.");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset", "Non-negative number required.");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            if ((buffer.Length - offset) < count)
                throw new ArgumentException("Offset and length were out of bounds for the array or count is greater than the number of elements from index to the end of the source collection.");

            // Set when a refill returns fewer bytes than asked, so no extra direct fetch is
            // attempted after it.
            bool isEOF = false;
            // Bytes still unread in the buffer; zero means a refill or a direct read is needed.
            int n = _bufferReadLen - _bufferReadPos;
            if (n == 0)
            {
                if (!CanRead)
                    throw new NotSupportedException("Stream does not support reading.");

                // A large request is read straight into the caller's array in one stored procedure
                // call, which may return fewer bytes than count.
                if (count >= _bufferSize)
                {
                    n = this.ReadCore(buffer, offset, count);
                    _bufferReadPos = 0;
                    _bufferReadLen = 0;
                    return n;
                }

                if (_buffer == null)
                    _buffer = new byte[_bufferSize];
                n = this.ReadCore(_buffer, 0, _bufferSize);
                // Zero bytes from a refill means the server has nothing more at _readPos.
                if (n == 0)
                    return 0;
                isEOF = n < _bufferSize;
                _bufferReadPos = 0;
                _bufferReadLen = n;
            }
            // Only as many buffered bytes as the caller asked for are copied; the rest stay for
            // the next Read.
            if (n > count)
                n = count;
            Buffer.BlockCopy(_buffer, _bufferReadPos, buffer, offset, n);
            _bufferReadPos += n;

            // Worked case: with 100 bytes left in the buffer and count 500, those 100 are copied,
            // then ReadCore fetches up to 400 more directly into the caller's array and the buffer
            // is marked empty.
            if (n < count && !isEOF)
            {
                // Try to read from the buffer again.
                int n2 = this.ReadCore(buffer, offset + n, count - n);
                n += n2;

                _bufferReadPos = 0;
                _bufferReadLen = 0;
            }

            return n;
        }

        private int ReadCore(byte[] buffer, int offset, int count)
        {
            try
            {
                // A new connection is opened and disposed for each chunk, so no connection is held
                // between calls.
                using (ConnectBase conn = new ConnectBase(this.DataSource, _baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    conn.Open();

                    using (SqlCommand cmd = conn.CreateStoredProcCommand("IW.ReadFileV2"))
                    {
                        // Timeout of 240 seconds applies to each chunk separately.
                        cmd.CommandTimeout = 240;

                        SqlParameter param = new SqlParameter("@path", SqlDbType.NVarChar);
                        param.Value = _path;
                        cmd.Parameters.Add(param);

                        param = new SqlParameter("@startPosition", SqlDbType.BigInt);
                        // The chunk starts at _readPos, so chunks must be fetched in order for the
                        // file to be read contiguously.
                        param.Value = _readPos;
                        cmd.Parameters.Add(param);

                        param = new SqlParameter("@bufferSize", SqlDbType.Int);
                        param.Value = count;
                        cmd.Parameters.Add(param);

                        // Size -1 declares a varbinary(max) output that receives the chunk.
                        param = new SqlParameter("@data", SqlDbType.VarBinary, -1);
                        param.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(param);

                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (SqlException sqlex)
                        {
                            foreach (SqlError err in sqlex.Errors)
                            {
                                // For error number 6522 the message is split on '%' characters,
                                // empty pieces dropped, and the second and third pieces go into
                                // the exception; any other SqlException is wrapped with its own
                                // message.
                                if (err.Number == 6522)
                                {
                                    string[] parts = err.Message.Split("%%".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    throw new FileStreamThroughSqlServerException(parts[1], parts[2]);
                                }
                            }

                            throw new FileStreamThroughSqlServerException(sqlex.Message, sqlex);
                        }

                        // A null @data output is treated as end of file.
                        if (param.Value == DBNull.Value)
                            return 0;
                        byte[] buff = (byte[])param.Value;
                        // The whole returned array is copied, so the procedure must return at most
                        // count bytes or BlockCopy throws ArgumentException.
                        Buffer.BlockCopy(buff, 0, buffer, offset, buff.Length);
                        int n = buff.Length;
                        _readPos += n;
                        return n;
                    }
                }
            }
            catch (SqlException e)
            {
                // Catches SqlException raised outside the inner try, such as when opening the
                // connection.
                throw new FileStreamThroughSqlServerException(e.Message, e);
            }
        }

        /// <summary>
        /// déplace la position courante dans le stream
        /// </summary>
        /// <param name="offset">Nouvelle position (soumise à l'origine)</param>
        /// <param name="origin">Origine du déplacement</param>
        /// <returns>position courante</returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            // Only the read position moves; every handled origin discards the read buffer.
            switch (origin)
            {
                case SeekOrigin.Begin:
                    _bufferReadPos = 0;
                    _bufferReadLen = 0;
                    // The offset is taken as the new absolute position.
                    _readPos = offset;
                    break;
                case SeekOrigin.Current:
                    // The offset is relative to the caller's logical position, which is _readPos
                    // minus the unread buffer bytes: with _readPos 65536, 65526 bytes unread and
                    // offset 5, the new _readPos is 65536 + 5 - 65526 = 15.
                    _readPos += offset - (_bufferReadLen - _bufferReadPos);
                    _bufferReadPos = 0;
                    _bufferReadLen = 0;
                    break;
                case SeekOrigin.End:
                    throw new NotImplementedException();
            }

            return _readPos;
        }

        /// <summary>
        /// Modification de la longueur du fichier
        /// </summary>
        /// <param name="value">Nouvelle taille</param>
        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Ecriture dans le fichier
        /// </summary>
        /// <param name="buffer">Array de bytes contenant les données</param>
        /// <param name="offset">Offset dans le buffer pour commencer à écrire</param>
        /// <param name="count">Nombre de bytes à écrire</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "Buffer cannot be null.");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset", "Non-negative number required.");
            } 
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }
            if ((buffer.Length - offset) < count)
            {
                throw new ArgumentException("Offset and length were out of bounds for the array or count is greater than the number of elements from index to the end of the source collection.");
            }
            // The CanWrite check runs only when nothing is pending, since a stream with buffered
            // bytes already passed it.
            if (_bufferWritePos == 0)
            {
                if (!CanWrite)
                {
                    throw new NotSupportedException("Stream does not support writing.");
                }
            }

            // Pending bytes are topped up first; if the new data fits entirely, the method returns
            // without any server call.
            if (_bufferWritePos > 0)
            {
                int n = _bufferSize - _bufferWritePos;
                if (n > 0)
                {
                    if (n > count)
                        n = count;
                    Buffer.BlockCopy(buffer, offset, _buffer, _bufferWritePos, n);
                    _bufferWritePos += n;

                    if (count == n) return;

                    offset += n;
                    count -= n;
                }

                // Whatever is pending is sent before the remaining data, keeping bytes in order on
                // the server.
                WriteCore(_buffer, 0, _bufferWritePos);
                _bufferWritePos = 0;
            }

            // Worked case with a 65536 buffer: 65000 bytes pending and a write of 1000 fills the
            // buffer with 536, sends 65536 bytes, then buffers the remaining 464.
            if (count >= _bufferSize)
            {
                WriteCore(buffer, offset, count);
            }
            else if (count != 0)
            {
                if (_buffer == null) _buffer = new byte[_bufferSize];
                Buffer.BlockCopy(buffer, offset, _buffer, _bufferWritePos, count);
                // Plain assignment is enough because the buffer is always empty at this point.
                _bufferWritePos = count;
            }
        }

        private void WriteCore(byte[] buffer, int offset, int count)
        {
            try
            {
                // The slice is copied into an array of exactly count bytes because @data sends the
                // whole array.
                byte[] buff = new byte[count];
                Buffer.BlockCopy(buffer, offset, buff, 0, count);

                using (ConnectBase conn = new ConnectBase(this.DataSource, _baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    conn.Open();

                    using (SqlCommand cmd = conn.CreateStoredProcCommand("IW.WriteFileV2"))
                    {
                        cmd.CommandTimeout = 240;

                        SqlParameter param = new SqlParameter("@path", SqlDbType.NVarChar);
                        param.Value = _path;
                        cmd.Parameters.Add(param);

                        param = new SqlParameter("@startPosition", SqlDbType.BigInt);
                        // Chunks are written at _writePos, so writes must be sent in order.
                        param.Value = _writePos;
                        cmd.Parameters.Add(param);

                        param = new SqlParameter("@data", SqlDbType.VarBinary, -1);
                        param.Value = buff;
                        cmd.Parameters.Add(param);

                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (SqlException sqlex)
                        {
                            foreach (SqlError err in sqlex.Errors)
                            {
                                if (err.Number == 6522)
                                {
                                    string[] parts = err.Message.Split("%%".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    throw new FileStreamThroughSqlServerException(parts[1], parts[2]);
                                }
                            }

                            throw new FileStreamThroughSqlServerException(sqlex.Message, sqlex);
                        }

                        // Advanced only after the procedure succeeds, so a failed chunk leaves the
                        // offset unchanged.
                        _writePos += count;
                    }
                }
            }
            catch (SqlException e)
            {
                throw new FileStreamThroughSqlServerException(e.Message, e);
            }
        }

        private void FlushWrite()
        {
            // Sends the pending bytes and marks the write buffer empty.
            this.WriteCore(_buffer, 0, _bufferWritePos);
            _bufferWritePos = 0;
        }

        /// <summary>
        /// Dispose pattern
        /// </summary>
        /// <param name="disposing">Booléean indiquant si les ressources managés doivent être libérés</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Pending bytes are sent before disposal; the finally block still disposes the
                // base stream when sending fails, and the exception propagates.
                if (_bufferWritePos > 0)
                {
                    this.FlushWrite();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion
        #endregion
    }
}
