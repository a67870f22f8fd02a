/*
 * Builds client-side endpoint elements for a deployment and appends them to a target client
 * element. It asks EndPointGenerator for the client endpoint list, then strips two attributes from
 * each endpoint and appends them in list order.
 */
#region using directives

using System.Collections.Generic;
using System.Xml;
using Lanlavik.ServiceModel;

#endregion

namespace Lanlavik.ServiceModel.Configuration
{
    internal class ClientDeployment : DeploymentConfiguration
    {
        internal ClientDeployment(string name, string configurationType)
            : base(name, configurationType)
        {
        }

        internal void GenerateEndpointElements(List<string> serviceManagerAddressCollection, XmlElement targetClientElement, Dictionary<string, ApplicationParameter> applicationParameterCollection, bool forceNonSecureEndpoints = false)
        {
            // Endpoint addresses are always requested, and forceNonSecureEndpoints is passed
            // through unchanged.
            List<XmlElement> edpCollection = EndPointGenerator.GenerateEndpointList(serviceManagerAddressCollection, ConfigurationType, Name, ForcePersistentServices, targetClientElement, DeploymentGroupCollection, applicationParameterCollection, null, null, TypeHost.ServicesHostTools, null, EndPointGeneratorType.Client, null, generateEndPointAddress: true, forceNonSecureEndpoints: forceNonSecureEndpoints);

            foreach (XmlElement endpointElement in edpCollection)
            {
                // The service behavior configuration and implementation type attributes are
                // removed only when present; elements without them are appended unchanged.
                if (endpointElement.HasAttribute(ConstClass.AttributeServiceBehaviorConfiguration))
                {
                    endpointElement.Attributes.RemoveNamedItem(ConstClass.AttributeServiceBehaviorConfiguration);
                }

                if (endpointElement.HasAttribute(ConstClass.AttributeImplementationType))
                {
                    endpointElement.Attributes.RemoveNamedItem(ConstClass.AttributeImplementationType);
                }

                targetClientElement.AppendChild(endpointElement);
            }

        }
    }
}
