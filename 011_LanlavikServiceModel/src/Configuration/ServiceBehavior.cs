using System.Xml;

namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// Classe représentant un comportement de service
    /// </summary>
    internal class ServiceBehavior : ServiceModelElement
    {
        /// <summary>
        /// Adds nothing to the base: the stored node is returned as is.
        /// </summary>
        internal override XmlNode GetCustomParametersAsXml()
        {
            return base.GetCustomParametersAsXml();
        }
    }
}
