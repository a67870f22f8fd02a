using System.Xml;

namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// Élement de base pour tous
    /// les éléments de la configuration
    /// du service model
    /// </summary>
    internal class ServiceModelElement
    {
        /// <summary>
        /// Raw configuration node of this element; null until assigned.
        /// </summary>
        private XmlNode _node = null;
        private string _name = string.Empty;

        internal string Name { get => _name; set => _name = value; }
        internal virtual XmlNode Node { get => _node; set => _node = value; }

        /// <summary>
        /// Returns the stored node itself, so changes made by the caller affect this element.
        /// </summary>
        internal virtual XmlNode GetCustomParametersAsXml()
        {
            return _node;
        }
    }
}
