using Lanlavik.ServiceModel.Compression;
namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// Représente la configuration du binding de communication avec l'activation du compactage dans le fichier de configuration.
    /// </summary>
    /// <remarks>
    /// Date de création : 21/02/2013
    /// Date de modification : 07/05/2013
    /// </remarks>
    internal class BindingConfiguration
    {
        #region Fields

        /// <summary>
        /// Plain holder with no validation: any CompressionType or MessageEncodingType value is
        /// kept as given, and a field never set keeps its enum default. The class only stores the
        /// values and does not read the configuration file itself.
        /// </summary>
        private CompressionType _compressionType;
        private MessageEncodingType _messageEncodingType;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the type of the compression.
        /// </summary>
        /// <value>
        /// The type of the compression.
        /// </value>
        public CompressionType CompressionType
        {
            get
            {
                return _compressionType;
            }

            set
            {
                _compressionType = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the message encoding.
        /// </summary>
        /// <value>
        /// The type of the message encoding.
        /// </value>
        public MessageEncodingType MessageEncodingType
        {
            get
            {
                return _messageEncodingType;
            }

            set
            {
                _messageEncodingType = value;
            }
        }

        #endregion // Properties
    }
}
