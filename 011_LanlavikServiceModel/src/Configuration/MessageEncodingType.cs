using System.Text;

namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// The message encoding corresponding to the one of WCF binding.
    /// This enumeration must match those of WCF "System.Servicemodel.Channels.WebMessageEncodingBindingElement".
    /// </summary>
    public enum MessageEncodingType
    {
        /// <summary>
        /// Text and Binary both correspond to UTF-8 encoding on the web message encoder.
        /// </summary>
        Default,		//WebMessageEncodingBindingElement.Encoding = null 
        Text,			//WebMessageEncodingBindingElement.Encoding = utf-8
        Binary,			//WebMessageEncodingBindingElement.Encoding = utf-8
    }
}
