using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// Server deployment: hosts the endpoints of its own deployment groups and separately consumes
    /// the groups held in ConsumeGroupCollection.
    /// </summary>
    internal class ServerDeployment : DeploymentConfiguration
	{
		/// <summary>
		/// Les services à consommer par ce type de déploiement (server)
		/// </summary>
		internal DeploymentGroupDictionary ConsumeGroupCollection { get => _consumeGroupCollection; set => _consumeGroupCollection = value; }
		private DeploymentGroupDictionary _consumeGroupCollection = new DeploymentGroupDictionary();

		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		/// <param name="name"></param>
		/// <param name="configurationType"></param>
		internal ServerDeployment(string name, string configurationType) : base(name, configurationType)
		{
		}

		/// <summary>
		/// Méthode qui se charge de générer les endpoint de service à hoster pour un déploiement donné
		/// </summary>
		/// <param name="serviceManagerAddressCollection">Collection des adresses de service manager</param>
		/// <param name="xmlElement"></param>
		/// <param name="applicationParameterCollection">Collection de variables à affecter</param>
		internal void GenerateEndpointToHost(List<string> serviceManagerAddressCollection, XmlElement xmlElement, Dictionary<string, ApplicationParameter> applicationParameterCollection,
			List<string> endPointAddressCollection, List<string> endPointKeyCollection, Dictionary<string, ServiceBehavior> serviceBehaviorCollection, TypeHost typeHost, List<XmlElement> extendedEndPointElementList, 
			bool generateEndPointAddress = true, bool forceNonSecureServices = false)
		{
			List<string> addressServiceToHost = new List<string>();
			// addressServiceToHost is filled by the generator; a non-empty list marks addresses
			// that need a metadata endpoint and base addresses.
			List<XmlElement> endpointList = EndPointGenerator.GenerateEndpointList(serviceManagerAddressCollection, ConfigurationType, Name, ForcePersistentServices, xmlElement, DeploymentGroupCollection, 
				applicationParameterCollection, endPointAddressCollection, endPointKeyCollection, typeHost, addressServiceToHost, EndPointGeneratorType.Server, extendedEndPointElementList, generateEndPointAddress, forceNonSecureServices);
			foreach (XmlElement xmlTemp in endpointList)
			{
				// Endpoints are grouped under one service element per implementation type, so a
				// second endpoint for the same type reuses the existing node.
				var serviceXmlNode = xmlElement.SelectSingleNode(".//" + ConstClass.ItemService + "[@" + ConstClass.AttributeName + "='" + xmlTemp.Attributes[ConstClass.AttributeImplementationType].Value + "']");
				if (serviceXmlNode == null)
				{
					serviceXmlNode = xmlElement.OwnerDocument.CreateElement(ConstClass.ItemService);
					XmlAttribute serviceXmlAttribute = xmlElement.OwnerDocument.CreateAttribute(ConstClass.AttributeName);
					serviceXmlAttribute.Value = xmlTemp.Attributes[ConstClass.AttributeImplementationType].Value;
					serviceXmlNode.Attributes.Append(serviceXmlAttribute);
					//Référence vers le comportement de service
					XmlAttribute serviceBehaviorXmlAttribute = xmlElement.OwnerDocument.CreateAttribute(ConstClass.AttributeBehaviorConfiguration);
					// Service manager contracts get their own behaviour; every other new service
					// starts with the default behaviour and may be switched to a metadata
					// behaviour below.
					if (xmlTemp.Attributes[ConstClass.AttributeContract].Value.Contains(ConstClass.ServiceManagerContract))
					{
						serviceBehaviorXmlAttribute.Value = serviceBehaviorCollection[ConstClass.ServiceBehaviorServiceManager].Name;
						serviceXmlNode.Attributes.Append(serviceBehaviorXmlAttribute);
					}
					else
					{
						serviceBehaviorXmlAttribute.Value = serviceBehaviorCollection[ConstClass.DefaultServiceBehavior].Name;
						serviceXmlNode.Attributes.Append(serviceBehaviorXmlAttribute);
					}
					xmlElement.AppendChild(serviceXmlNode);
					serviceXmlNode.AppendChild(xmlTemp);
				}
				else
				{
					//Vérification que l'on ne rajoute pas plusieurs fois un endpoint a un même service
					//Ou un endpoint de type service manager sur un service déjà hosté
					string contractName = xmlTemp.Attributes[ConstClass.AttributeContract].Value;
					XmlNode serviceEndPointXmlNode = serviceXmlNode.SelectSingleNode("./" + ConstClass.ItemEndpoint + "[@" + ConstClass.AttributeContract + "='" + contractName + "']");

					XmlNode serviceHostXmlNode = serviceXmlNode.SelectSingleNode("./" + ConstClass.ItemHost);

					// Throws when a non service manager contract is already on this service while
					// metadata is hosted, or when nothing needs metadata but the service already
					// has a host element.
					if ((!contractName.Contains(ConstClass.ServiceManagerContract) && (addressServiceToHost.Count > 0) && (serviceEndPointXmlNode != null)) || ((addressServiceToHost.Count == 0) && (serviceHostXmlNode != null)))
					{
						throw new MetaDataActivationException(string.Format(CultureInfo.InvariantCulture, ConstClass.MessageMetaDataAtivation, contractName));
					}


					//On ajoute l'endpoint de service
					serviceXmlNode.AppendChild(xmlTemp);
				}

				//*****************************************************************
				//Vérification de l'existance d'un comportement de service
				//par défaut
				if (xmlTemp.HasAttribute(ConstClass.AttributeServiceBehaviorConfiguration))
				{
					// These attributes only carry data for the generator and are stripped so the
					// emitted endpoint holds only service model attributes.
					xmlTemp.Attributes.RemoveNamedItem(ConstClass.AttributeServiceBehaviorConfiguration);
				}
				//Inutile
				if (xmlTemp.HasAttribute(ConstClass.AttributeImplementationType))
				{
					xmlTemp.Attributes.RemoveNamedItem(ConstClass.AttributeImplementationType);
				}
				//*****************************************************************
				//Méta-données
				//Vérification de l'existance d'un point de terminaison de type métadata
				if ((addressServiceToHost.Count > 0) && addressServiceToHost.Contains(xmlTemp.Attributes[ConstClass.AttributeAddress].Value))
				{
					// On n'ajoute le sous-noeud baseAddresses que si on ne va pas le chercher dans le web.config d'IIS
					// (sinon on obtient une erreur durant l'init. car System.ServiceModel te dit que les baseAdress déclarées dans web.config et dans le web config d'IIS ne peuvent pas cohabiter)
					if ((typeHost != TypeHost.ServicesHostIIS) || generateEndPointAddress)
					{
						// The paths start with "./", so they are searched under this service node,
						// not from the document root.
						XmlNode hostXmlNode = serviceXmlNode.SelectSingleNode("./" + ConstClass.ItemHost);
						XmlNode baseAdressXmlNode = null;
						if (hostXmlNode == null)
						{
							hostXmlNode = serviceXmlNode.OwnerDocument.CreateElement(ConstClass.ItemHost);
							baseAdressXmlNode = serviceXmlNode.OwnerDocument.CreateElement(ConstClass.ItemBaseAddresses);
							hostXmlNode.AppendChild(baseAdressXmlNode);
							serviceXmlNode.AppendChild(hostXmlNode);
						}
						else
						{
							baseAdressXmlNode = hostXmlNode.SelectSingleNode("./" + ConstClass.ItemBaseAddresses);
						}
						//Verification de l'existance de l'adresse de service dans l'élèment BaseAdress
						if (baseAdressXmlNode.SelectSingleNode("./" + ConstClass.ItemAdd + "[@" + ConstClass.AttributeBaseAddress + "='" + xmlTemp.Attributes[ConstClass.AttributeAddress].Value + "']") == null)
						{
							//Ajout de l'adresse de service dans l'élement BaseAdress
							XmlNode addXmlNode = baseAdressXmlNode.OwnerDocument.CreateElement(ConstClass.ItemAdd);
							XmlAttribute baseAdressXmlAttribute = addXmlNode.OwnerDocument.CreateAttribute(ConstClass.AttributeBaseAddress);
							baseAdressXmlAttribute.Value = xmlTemp.Attributes[ConstClass.AttributeAddress].Value;
							addXmlNode.Attributes.Append(baseAdressXmlAttribute);
							baseAdressXmlNode.AppendChild(addXmlNode);
						}
					}

					// A plain http address selects the http metadata behaviour; any other address
					// gets the https one, overwriting the behaviour set when the service was
					// created.
					if (xmlTemp.Attributes[ConstClass.AttributeAddress].Value.Contains(ConstClass.ProtocoleHttp))
					{
						serviceXmlNode.Attributes[ConstClass.AttributeBehaviorConfiguration].Value = serviceBehaviorCollection[ConstClass.MetaDataServiceBehaviorHttp].Name;
					}
					else
					{
						serviceXmlNode.Attributes[ConstClass.AttributeBehaviorConfiguration].Value = serviceBehaviorCollection[ConstClass.MetaDataServiceBehaviorHttps].Name;
					}
				}
				//*****************************************************************
				//Spécificité IIS
				if ((typeHost == TypeHost.ServicesHostIIS) && !generateEndPointAddress)
				{
					// Under IIS without generated addresses, the endpoint address is left empty so
					// the address hosted by IIS applies.
					xmlTemp.Attributes[ConstClass.AttributeAddress].Value = string.Empty;
				}
			}
		}

        /// <summary>
        /// Méthode qui se charge de générer les endpoints de service à consommer pour un déploiement donné
        /// </summary>
        /// <param name="serviceManagerAddressCollection">Collection des adresses de service manager</param>
        /// <param name="xmlElement"></param>
        /// <param name="applicationParameterCollection">Collection de variables à affecter</param>
        internal void GenerateEndpointToConsume(List<string> serviceManagerAddressCollection, XmlElement xmlElement, Dictionary<string, ApplicationParameter> applicationParameterCollection, TypeHost typeHost)
        {
            //non utilisé mais requis en parametre de cet appel.
            List<string> addressServiceToHost = new List<string>();
            // Client generation reads the consume groups; the null arguments are the host-only
            // collections, which the client mode does not fill.
            List<XmlElement> endpointList = EndPointGenerator.GenerateEndpointList(addressServiceToHost, ConfigurationType, Name, ForcePersistentServices, xmlElement, _consumeGroupCollection, 
				applicationParameterCollection, null, null, typeHost, null, EndPointGeneratorType.Client, null);
            foreach (XmlElement xmlTemp in endpointList)
            {
                //*****************************************************************
                //Vérification de l'existance d'un comportement de service
                //par défaut
                if (xmlTemp.HasAttribute(ConstClass.AttributeServiceBehaviorConfiguration))
                {
                    xmlTemp.Attributes.RemoveNamedItem(ConstClass.AttributeServiceBehaviorConfiguration);
                }
                //Inutile
                if (xmlTemp.HasAttribute(ConstClass.AttributeImplementationType))
                {
                    xmlTemp.Attributes.RemoveNamedItem(ConstClass.AttributeImplementationType);
                }
				//ajout du Endpoint au xml de config
				xmlElement.AppendChild(xmlTemp);
				//*****************************************************************

			}
		}
	}
}
