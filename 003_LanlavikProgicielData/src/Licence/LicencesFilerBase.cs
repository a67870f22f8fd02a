using System;
using System.IO;
using Lanlavik.IO;

namespace Lanlavik.Progiciel.Data.Licence
{
  /// <summary>
  /// Licence file Container class (encrypted licences)
  /// </summary>
  public class LicencesFilerBase : DisposableBase
  {
    #region champs privés

    private Stream _licencesStream;

    /// <summary>
    /// Four-byte header written at the start of a new container and checked by CheckHeader before
    /// the first read.
    /// </summary>
    private byte[] _signature = new byte[] { 76, 73, 67, 83 };
    /// <summary>
    /// Reading Position
    /// </summary>
    private long _readingPosition = 0;
    #endregion champs privés

    #region Constructeurs publics

    /// <summary>
    /// Default constructor
    /// </summary>
    public LicencesFilerBase ()
    {
      // On crée un MemoryStream pour les licences.
      _licencesStream = new MemoryStream();
      // On écrit le header dans le MemoryStream contenant les licences.
      WriteHeader();
    }

    /// <summary>
    /// Write the header in the file.
    /// </summary>
    private void WriteHeader ()
    {
      _licencesStream.Write(_signature, 0, _signature.Length);
    }

    /// <summary>
    /// Constructor with stream of licences
    /// </summary>
    /// <param name="licencesStream">the stream of licences</param>
    public LicencesFilerBase (Stream licencesStream)
    {
      // On crée un MemoryStream pour les licences.
      _licencesStream = new MemoryStream();
      // On copie le stream passé en paramètres dans la zone MemoryStream _licencesStream.
      StreamHelper.CopyStream(licencesStream, _licencesStream);
      // et on le positionne au début.
      _licencesStream.Seek(0, SeekOrigin.Begin);
      // On place le curseur de lecture pour la zone des licences au début.
      _readingPosition = 0;
    }
    #endregion Constructeurs publics

    #region Méthodes publiques

    /// <summary>
    /// Get the next licence.
    /// </summary>
    /// <param name="licenceId">for output id licence</param>
    /// <returns>a Licence stream or null if no licence was found.</returns>
    /// <exception cref="System.IO.InvalidDataException"></exception>
    public Stream GetNextLicence (out int licenceId)
    {
      // Record layout after the header: Int32 id, Int64 length, then that many bytes of licence
      // data.
      try {
        // La première fois on se met directement au début car il n'y a pas d'id.
        if (_readingPosition == 0) {
          // On vérifie le header.
          CheckHeader();
        }
        // Les suivantes on se positionne à l'aide de l'id.
        else {
          _licencesStream.Seek(_readingPosition, SeekOrigin.Begin);
        }
        BinaryReader reader = new BinaryReader(_licencesStream);
        licenceId = reader.ReadInt32();
        long lenLicence = reader.ReadInt64();
        Stream licenceStream = new MemoryStream();
        // Convert.ToInt32 throws OverflowException for lengths above int.MaxValue, so records of 2
        // GB or more cannot be read.
        StreamHelper.CopyStream(_licencesStream, licenceStream, Convert.ToInt32(lenLicence)); //Convert to int mandatory for lenght 2Go
        //On se repositionne au début de la licence.
        licenceStream.Seek(0, SeekOrigin.Begin);
        // Remembers where the next record starts, because reads and writes share one stream
        // position.
        _readingPosition = _licencesStream.Position;
        return licenceStream;
      }
      catch (EndOfStreamException) {
        // Running out of data, even partway through a record, means there are no more licences:
        // the method returns null with id 0.
        licenceId = 0;
        return null;
      }
    }

    /// <summary>
    /// Control the header. Check that the first four bytes match the signature.
    /// </summary>
    /// <exception cref="System.IO.InvalidDataException">Throw if the input data was invalid</exception>
    private void CheckHeader ()
    {
      byte[] b = new byte[4];
      // A stream shorter than four bytes leaves zeros in b and fails the comparison.
      _licencesStream.Read(b, 0, 4);
      if (!FilesCompare.CompareByteArrays(_signature, b)) {
        throw new InvalidDataException();
      }
    }

    /// <summary>
    /// Get licences stream.
    /// </summary>
    /// <returns>a stream licences</returns>
    public Stream GetStream ()
    {
      Stream inputStream = new MemoryStream();
      // Copies the whole container, header included, without moving the reading position used by
      // GetNextLicence.
      _licencesStream.Seek(0, SeekOrigin.Begin);
      StreamHelper.CopyStream(_licencesStream, inputStream);
      inputStream.Seek(0, SeekOrigin.Begin);
      return inputStream;
    }

    /// <summary>
    /// Write the licence in the memory Stream.
    /// </summary>
    /// <param name="licenceId">the licence id.</param>
    /// <param name="licence">the licence stream</param>
    public void WriteLicence (int licenceId, Stream licence)
    {
      // Ecriture en fin de _licencesStream
      _licencesStream.Seek(0, SeekOrigin.End);
      BinaryWriter writer = new BinaryWriter(_licencesStream);
      writer.Write(licenceId);
      // Ecriture de la longueur de la licence
      writer.Write(licence.Length);
      // Copies from the licence stream's current position, while Length was written as the full
      // length; the stream must be at 0 or the record will be corrupt.
      StreamHelper.CopyStream(licence, _licencesStream);
    }
    #endregion Méthodes publiques
  }
}
