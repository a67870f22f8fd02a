/*
 * Endpoint behavior element that returns its base class's custom-parameter XML unchanged.
 */
using System.Xml;

namespace Lanlavik.ServiceModel.Configuration
{
    class EndPointBehavior : ServiceModelElement
    {
        internal override XmlNode GetCustomParametersAsXml()
        {
            return base.GetCustomParametersAsXml();
        }
    }
}
