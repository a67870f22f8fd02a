#region Directives
using Lanlavik.IO;
using System.Runtime.Serialization;
using Lanlavik;
#endregion
namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Provide a description of element.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ElementBaseDescription))]
    public class ElementDescription : ElementBaseDescription
    {
        [DataMember(Name="IdData")]
        string _idData;

        /// <summary>
        /// -1 until the data is saved; then it holds the length of the saved stream.
        /// </summary>
        [DataMember(Name="UncompressSize")]
        long _uncompressSize;

        [DataMember(Name = "UsedValue")]
        string _usedValue;

        /// <summary>
        /// Not data members, so the compression choice is used only while saving and is not stored
        /// with the description.
        /// </summary>
        bool _usedCompression = false;
        FileSetCompressionLevel _compressionLevel = FileSetCompressionLevel.Copy;

        #region Constructors
        /// <summary>
        /// Builds a new description of element.
        /// </summary>
        public ElementDescription()
            :base()
        {
            _idData = string.Empty;
            _uncompressSize = -1;
            UsedValue = string.Empty;
            // Goes through the setter, so a new description starts with compression enabled.
            CompressionLevel = FileSetCompressionLevel.Fastest;
        }

        /// <summary>
        /// Builds a copy of the given description of element.
        /// </summary>
        /// <param name="description">The description to copy.</param>
        public ElementDescription(ElementDescription description)
            :base(description)
        {
            _idData = description._idData;
            _uncompressSize = description._uncompressSize;
            _usedCompression = description._usedCompression;
            _compressionLevel = description._compressionLevel;
            _usedValue = description._usedValue;
        }
        #endregion
        #region Attributs
        /// <summary>
        /// Sets or gets the identifier of the associated data-flow.
        /// </summary>
        public string IdData
        {
            get
            {
                return _idData;
            }

            internal set
            {
                _idData = value;
            }
        }

        /// <summary>
        /// The size of the element uncompressed by storer.
        /// </summary>
        public long UncompressSize
        {
            get
            {
                return _uncompressSize;
            }

            internal set
            {
                _uncompressSize = value;
            }
        }

        /// <summary>
        /// Gets and gets the indicator of used value transmitted with data.
        /// </summary>
        public string UsedValue
        {
            get
            {
                return _usedValue;
            }

            // Like the other setters, throws once the description is frozen.
            set
            {
                if (!_isFrozen)
                {
                    _usedValue = value;
                }
                else
                {
                    throw new PackageException("You can't modifiy the list of 'BusinessInfo' when the description is freezed.");
                }
            }
        }

        /// <summary>
        /// Sets od Gets the indicator of used compression.
        /// </summary>
        public bool UsedCompression
        {
            get
            {
                return _usedCompression;
            }

            set
            {
                if (!_isFrozen)
                {
                    _usedCompression = value;
                }
                else
                {
                    throw new PackageException("You can't modifiy the list of 'BusinessInfo' when the description is freezed.");
                }
            }
        }

        /// <summary>
        /// Sets and gets the set level compression.
        /// </summary>
        public FileSetCompressionLevel CompressionLevel
        {
            get
            {
                return _compressionLevel;
            }

            set
            {
                if (!_isFrozen)
                {
                    _compressionLevel = value;
                    // UsedCompression follows the level: Copy means no compression, every other
                    // level turns it on.
                    _usedCompression = (_compressionLevel != FileSetCompressionLevel.Copy);
                }
                else
                {
                    throw new PackageException("You can't modifiy the list of 'BusinessInfo' when the description is freezed.");
                }
            }
        }
        #endregion
    }
}
