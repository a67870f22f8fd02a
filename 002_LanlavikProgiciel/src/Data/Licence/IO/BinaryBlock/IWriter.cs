using System.IO;

namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
    /// <summary>
    /// IWriter interface
    /// </summary>
    public interface IWriter
    {
        /// <summary>
        /// Gets the binary Writer.
        /// </summary>
        /// <value>
        /// The Writer.
        /// </value>
        BinaryWriter Writer { get; }
    }
}
