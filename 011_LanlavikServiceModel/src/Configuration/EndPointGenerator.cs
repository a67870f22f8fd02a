/*
 * Builds WCF endpoint XML elements from deployment settings. For each deployment group,
 * GenerateEndpointList picks its application parameter, switching to a non-secure variant on
 * request. It derives a base address from an absolute Address, a host-relative Address, or scheme,
 * machine and application directory, and prepares binding and behavior attributes. On the server
 * it may first emit a service-manager endpoint per distinct host, then one endpoint per WCF
 * contract of each service group, with identity and header children as needed. Caller-owned lists
 * record hosts, keys and addresses, so they also suppress duplicates across calls. All elements
 * are created in xmlElement's owner document and returned unattached.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using Lanlavik.Collections;

namespace Lanlavik.ServiceModel.Configuration
{
   static class EndPointGenerator
    {

        /// <summary>
        /// xmlElement is used only for its OwnerDocument, which must be non-null. The address, key
        /// and base-address lists may be shared across calls and are appended to.
        /// serviceManagerAddressCollection is required on the server path for groups that are not
        /// persistent.
        /// </summary>
        internal static List<XmlElement> GenerateEndpointList(List<string> serviceManagerAddressCollection,ConfigurationType configurationType, string configName, bool forcePersistentServices, XmlElement xmlElement,
            Dictionary<string, DeploymentGroup> deploymentGroupCollection, Dictionary<string,ApplicationParameter> applicationParameterCollection, List<string> endPointAddressCollection, List<string> endPointKeyCollection, TypeHost typeHost, List<string> baseAddressCollection, EndPointGeneratorType endPointGeneratorType, List<XmlElement> extendedEndPointElementList, bool generateEndPointAddress = true, bool forceNonSecureEndpoints = false)
        {
            // Separate document for the extended endpoint elements, so they do not belong to
            // xmlElement's document; attributes are imported into it rather than moved.
            XmlDocument workDoc = new XmlDocument();

            List<XmlElement> endPointXmlElementList = new List<XmlElement>();
            foreach (DeploymentGroup deploymentGroupParameter in deploymentGroupCollection.Values)
            {
                // The lookup below throws KeyNotFoundException when the group's Parameter is not a
                // key of applicationParameterCollection.
                ApplicationParameter applicationParameter = null;
                // For CEI == only client configuratioon use ApplicationParameter according to the value of ForceNonSecureEndpoints
                applicationParameter = applicationParameterCollection[deploymentGroupParameter.Parameter];
                // On the server, forcing non-secure endpoints swaps the parameter only when it
                // would otherwise produce security, that is SecurityModeValue On or a base binding
                // security above None; a missing non-secure variant throws.
                if ((endPointGeneratorType == EndPointGeneratorType.Server) & forceNonSecureEndpoints && (applicationParameter.SecurityModeValue == SecurityModeValue.On || applicationParameter.BaseParameter.Binding.Security > System.ServiceModel.SecurityMode.None))
                {
                    if (applicationParameter.NonSecureApplicationParameter == null)
                    {
                        throw new InvalidOperationException("deploymentGroupParameter.NonSecureApplicationParameter is null");
                    }
                    applicationParameter = applicationParameter.NonSecureApplicationParameter;
                }
                // On the client, the swap depends only on Address being null; an empty Address,
                // which is the default, does not trigger it.
                if ((endPointGeneratorType == EndPointGeneratorType.Client) & forceNonSecureEndpoints && deploymentGroupParameter.Address == null) 
                {
                    if (applicationParameter.NonSecureApplicationParameter == null)
                    {
                        throw new InvalidOperationException("deploymentGroupParameter.NonSecureApplicationParameter is null");
                    }
                    applicationParameter = applicationParameter.NonSecureApplicationParameter;
                }
                // end Cei
                string appDirectoryEntry = deploymentGroupParameter.ApplicationName + (string.IsNullOrWhiteSpace(deploymentGroupParameter.ExtendedName)? string.Empty : "-" + deploymentGroupParameter.ExtendedName);

                // Set for any non-empty Address, absolute or not; it later makes the endpoint use
                // the base address as is and derives the key host from the parsed URI.
                bool specificAddress = false;
                string endPointBaseAddress = string.Empty;
                string hostAddress = null;

                if (!string.IsNullOrEmpty(deploymentGroupParameter.Address))
                {
                    System.Uri dummy;
                    if (System.Uri.TryCreate(deploymentGroupParameter.Address, UriKind.Absolute, out dummy))
                    {
                        endPointBaseAddress = deploymentGroupParameter.Address;
                        specificAddress = true;
                    }
                    else
                    {
                        hostAddress = deploymentGroupParameter.Address;
                        specificAddress = true;
                        // Change <nom de l'application> to the IYA name, if there exists some.
                        hostAddress = hostAddress.Replace(ConstClass.JokerApplicationName, appDirectoryEntry);
                        // Change <version de l'application> to the IYA vesion, if there exists some.
                        hostAddress = hostAddress.Replace(ConstClass.JokerApplicationVersion, deploymentGroupParameter.Version);
                    }
                }
                // Runs unless an absolute Address was given, and builds scheme prefix + machine +
                // path.
                if (string.IsNullOrEmpty(endPointBaseAddress))
                {
                    BindingType bindingType = applicationParameter.BaseParameter.Binding.BindingType;
                    SecurityMode security = applicationParameter.BaseParameter.Binding.Security;
                    // Default keeps the base binding's security, On forces Transport and Off
                    // forces None; here security only chooses between the http and https prefixes.
                    switch (applicationParameter.SecurityModeValue)
                    {
                        case SecurityModeValue.Default:
                            security = applicationParameter.BaseParameter.Binding.Security;
                            break;
                        case SecurityModeValue.On:
                            security = SecurityMode.Transport;
                            break;
                        case SecurityModeValue.Off:
                            security = SecurityMode.None;
                            break;
                        default:
                            break;
                    }
                    // Bindings other than named pipe, TCP, basic HTTP and web HTTP add no scheme
                    // prefix at all.
                    if (bindingType == BindingType.netNamedPipeBinding)
                    {
                        endPointBaseAddress += ConstClass.ProtocoleNetNamedPipe;
                    }
                    else if (bindingType == BindingType.netTcpBinding)
                    {
                        endPointBaseAddress += ConstClass.ProtocoleNetTcp;
                    }
                    else if (IsHttpBinding(bindingType))
                    {
                        if (security == SecurityMode.None)
                        {
                            endPointBaseAddress += ConstClass.ProtocoleHttp;
                        }
                        else
                        {
                            endPointBaseAddress += ConstClass.ProtocoleHttps;
                        }
                    }

                    // Example: ApplicationName "Sales", ExtendedName "eu", Version "2" and
                    // MachineAddress "srv:8000" give prefix + "srv:8000/Sales-eu_2/"; an empty
                    // Version drops the "_2".
                    string applicationNameAndVersion = string.IsNullOrWhiteSpace(deploymentGroupParameter.Version) ? string.Empty
                        : "_" + deploymentGroupParameter.Version;

                    if (string.IsNullOrWhiteSpace(hostAddress))
                    {
                        endPointBaseAddress = endPointBaseAddress +
                            deploymentGroupParameter.MachineAddress + "/" + appDirectoryEntry  +
                            applicationNameAndVersion + "/";
                    }
                    else
                    {
                        // With a relative Address the path is the placeholder-replaced Address,
                        // with no version suffix and no trailing slash added.
                        endPointBaseAddress = endPointBaseAddress +
                       deploymentGroupParameter.MachineAddress + "/" + hostAddress;
                    }
                }
                // The base parameter's name is a token inside binding and behavior names;
                // replacing it specialises each name for this parameter or group.
                string configurationMode = applicationParameter.BaseParameter.Name;

                XmlAttribute attributeBinding = xmlElement.OwnerDocument.CreateAttribute(ConstClass.AttributeBinding);
                string binding = applicationParameter.BaseParameter.Binding.BindingType.ToString();
                if (!string.IsNullOrEmpty(binding))
                {
                    attributeBinding.Value = binding;
                }

                XmlAttribute attributeBindingConfiguration = xmlElement.OwnerDocument.CreateAttribute(ConstClass.AttributeBindingConfiguration);
                // Example: base name "Default", binding name "Default_tcp" and application
                // parameter "AppA" give "AppA_tcp"; after a non-secure swap this uses the swapped
                // parameter's name.
                binding = applicationParameter.BaseParameter.Binding.Name.Replace(configurationMode, applicationParameter.Name);
                if (!string.IsNullOrEmpty(binding))
                {
                    attributeBindingConfiguration.Value = binding;
                }

                XmlAttribute attributeBehaviorConfiguration = xmlElement.OwnerDocument.CreateAttribute(ConstClass.AttributeBehaviorConfiguration);
                // Behavior names take the group's Parameter key, not applicationParameter.Name, so
                // they are unaffected by the non-secure swap.
                string endPointBehavior = applicationParameter.BaseParameter.EndPointBehavior.Name.Replace(configurationMode, deploymentGroupParameter.Parameter);
                if (!string.IsNullOrEmpty(endPointBehavior))
                {
                    attributeBehaviorConfiguration.Value = endPointBehavior;
                }

                 // Without a specific address the key host is the whole base address and the key
                 // machine is MachineAddress.
                 string endPointKeyHost = endPointBaseAddress;
                 string endPointKeyMachineAddress = deploymentGroupParameter.MachineAddress;
                if (specificAddress)
                {
                    Uri endpointAddress = new Uri(endPointBaseAddress);
                    endPointKeyMachineAddress = endpointAddress.Authority;
                    endPointKeyHost = endpointAddress.Scheme + "://" + endpointAddress.Host;
                    if (!endpointAddress.IsDefaultPort)
                    {
                        endPointKeyHost += ":" + endpointAddress.Port.ToString(CultureInfo.InvariantCulture);
                    }

                    if (endpointAddress.Segments != null && endpointAddress.Segments.Length >= 2)
                    {
                        endPointKeyHost += "/" + (endpointAddress.Segments[1] ?? string.Empty);
                        if (!endPointKeyHost.Trim().EndsWith("/", StringComparison.OrdinalIgnoreCase))
                        {
                            endPointKeyHost = endPointKeyHost.Trim() + "/";
                        }
                    }
                }

                // Only server output gets service-manager endpoints, and only for groups that are
                // not persistent.
                if (endPointGeneratorType == EndPointGeneratorType.Server && endPointKeyHost != null)
                {
                    if (!deploymentGroupParameter.PersistentService)
                    {
                        // Equivalent to (IIS host and no address generation) or host not yet
                        // listed, compared case-insensitively; so in IIS without generation a host
                        // is processed, and added to the list, every time.
                        if (!(typeHost != TypeHost.ServicesHostIIS || generateEndPointAddress) || (!serviceManagerAddressCollection.Contains(endPointKeyHost, new StringCaseInsensitiveComparer())))
                        {
                            serviceManagerAddressCollection.Add(endPointKeyHost);
                            XmlAttribute attributeBindingConfigurationServiceManager = xmlElement.OwnerDocument.CreateAttribute(ConstClass.AttributeBindingConfiguration);
                            // Service-manager endpoints use the dedicated service-manager binding
                            // and behavior, with the same token replacement as the contract
                            // endpoints.
                            attributeBindingConfigurationServiceManager.Value = applicationParameter.BaseParameter.BindingServiceManager.Name.Replace(configurationMode, applicationParameter.Name);

                            XmlAttribute attributeBehaviorConfigurationServiceManager = xmlElement.OwnerDocument.CreateAttribute(ConstClass.AttributeBehaviorConfiguration);
                            attributeBehaviorConfigurationServiceManager.Value = applicationParameter.BaseParameter.EndPointBehaviorServiceManager.Name.Replace(configurationMode, deploymentGroupParameter.Parameter);

                            string serviceManagerImplementationValue = ConstClass.ServiceManagerImplementation;
                            if (typeHost == TypeHost.ServicesHostIIS)
                            {
                                serviceManagerImplementationValue = ConstClass.ServiceManagerImplementationIIS;
                            }
                            // Passing configName as both name and service group selects the
                            // ServiceManager address path and a GUID-suffixed name;
                            // specificAddress false appends that path to the key host.
                            XmlElement endPointServiceManager = GenerateEndpoint(xmlElement, false, endPointKeyHost, configName, deploymentGroupParameter.Name, configName, ConstClass.ServiceManagerContract, serviceManagerImplementationValue, configurationType, false, attributeBinding, attributeBindingConfigurationServiceManager, attributeBehaviorConfigurationServiceManager);
                            // The key uses the key host's scheme, so the key host must parse as an
                            // absolute URI; the address part stays empty when addresses are not
                            // generated.
                            string Uniquekey = GenerateEndPointUniqueKey(new Uri(endPointKeyHost).Scheme, (generateEndPointAddress ? endPointKeyHost : string.Empty), string.Empty, ConstClass.ServiceManagerContract);
                            // Within this server-only block, an https base gets an identity only
                            // when the host is not IIS.
                            if (endPointBaseAddress.Contains(ConstClass.ProtocoleHttps)
                                && (endPointGeneratorType == EndPointGeneratorType.Client || !(typeHost == TypeHost.ServicesHostIIS)))
                            {
                                XmlElement xmlIdentity = GenerateIdentity(endPointKeyMachineAddress, xmlElement);
                                endPointServiceManager.AppendChild(xmlIdentity);
                            }
                            // Outside IIS-without-generation this always passes; in that mode the
                            // endpoint is skipped when its key is already recorded.
                            if ((!(typeHost == TypeHost.ServicesHostIIS) || generateEndPointAddress || (endPointKeyCollection == null)) || (!endPointKeyCollection.Contains(Uniquekey, new StringCaseInsensitiveComparer())))
                            {
                                // In IIS without address generation, a service-manager endpoint on
                                // WebHttpBinding is dropped (case-insensitive comparison);
                                // otherwise it is kept and its key is recorded.
                                if ((!(typeHost == TypeHost.ServicesHostIIS) || generateEndPointAddress || (attributeBinding == null || attributeBinding.Value == null)) || !attributeBinding.Value.Equals("WebHttpBinding", StringComparison.OrdinalIgnoreCase))
                                {
                                    endPointXmlElementList.Add(endPointServiceManager);
                                    if (endPointKeyCollection != null)
                                    {
                                        endPointKeyCollection.Add(Uniquekey);
                                    }
                                }
                            }
                        }
                    }
                }

                //---------------------------------------------------------------
                // Gènère les baliess endpoints
                //---------------------------------------------------------------
                foreach (ServiceGroup serviceGroupParameter in deploymentGroupParameter.ServiceGroupCollection.Values)
                {
                    // for all EndPoints found in deploymentGroupParameter
                    foreach (ContractBase contractParameter in serviceGroupParameter.ContractCollection.Values)
                    {
                        // Contracts that do not implement IContractForWcf get no endpoint.
                        IContractForWcf contractWcfParameter = contractParameter as IContractForWcf;
                        if (contractWcfParameter == null)
                        {
                            continue;
                        }

                        // The group's own persistence flag or the global override adds
                        // "_persistent" to the endpoint name.
                        XmlElement endPoint = GenerateEndpoint(xmlElement, specificAddress, endPointBaseAddress, configName, deploymentGroupParameter.Name, serviceGroupParameter.Name, contractWcfParameter.Name, contractWcfParameter.ImplementationType, configurationType, (deploymentGroupParameter.PersistentService || forcePersistentServices), attributeBinding, attributeBindingConfiguration, attributeBehaviorConfiguration);

                        // A specific address takes precedence over RequestAppDirectory for client
                        // headers; a group gets at most one headers child.
                        if (endPointGeneratorType == EndPointGeneratorType.Client && specificAddress)
                        {
                            endPoint.AppendChild(GenerateHeadersEndPointClientForSpecificAddress(deploymentGroupParameter.ApplicationName, deploymentGroupParameter.Version, deploymentGroupParameter.Name, endPoint));
                        }
                        else if (endPointGeneratorType == EndPointGeneratorType.Client && deploymentGroupParameter.RequestAppDirectory)
                        {
                            endPoint.AppendChild(GenerateHeadersEndPointClientForAppDirectory(deploymentGroupParameter.RequestAppDirectory, endPoint));
                        }

                        // Set only when a public address is written below; the identity then uses
                        // it instead of the key machine address.
                        string optionnalPublicMachineAddress = null;

                        // Extended elements are built for the server only when the caller supplied
                        // a list, and each one always carries the endpoint's name.
                        if (endPointGeneratorType == EndPointGeneratorType.Server && extendedEndPointElementList != null)
                        {
                            XmlElement extendedEndPointElement;
                            extendedEndPointElement = workDoc.CreateElement(ConstClass.ItemExtendedEndpoint);
                            // ImportNode copies the attribute into workDoc, since an attribute
                            // from another document cannot be appended directly.
                            extendedEndPointElement.Attributes.Append(workDoc.ImportNode(endPoint.Attributes[ConstClass.AttributeName], true) as XmlAttribute);
                            if (endPoint.Attributes != null && endPoint.Attributes[ConstClass.AttributeAddress] != null && !string.IsNullOrEmpty(endPoint.Attributes[ConstClass.AttributeAddress].Value))
                            {
                                if (!specificAddress && !string.IsNullOrWhiteSpace(deploymentGroupParameter.OptionnalPublicMachineAddress) && !string.IsNullOrEmpty(deploymentGroupParameter.MachineAddress))
                                {
                                  // Replace changes every ordinal occurrence: with MachineAddress
                                  // "srv1" and public address "pub1", each "srv1" in the address
                                  // becomes "pub1".
                                  string publicEndPointAddress = endPoint.Attributes[ConstClass.AttributeAddress].Value.Replace(deploymentGroupParameter.MachineAddress, deploymentGroupParameter.OptionnalPublicMachineAddress);
                                  XmlAttribute publicAdressAttribute = workDoc.CreateAttribute(ConstClass.AttributePublicAddress);
                                  publicAdressAttribute.Value = publicEndPointAddress;
                                  extendedEndPointElement.Attributes.Append(publicAdressAttribute);
                                  optionnalPublicMachineAddress = deploymentGroupParameter.OptionnalPublicMachineAddress;
                                }

                                // Only an IIS-hosted server copies the endpoint address onto the
                                // extended element.
                                if (endPointGeneratorType == EndPointGeneratorType.Server && typeHost == TypeHost.ServicesHostIIS)
                                {
                                    extendedEndPointElement.Attributes.Append(workDoc.ImportNode(endPoint.Attributes[ConstClass.AttributeAddress], true) as XmlAttribute);
                                }
                            }
                            extendedEndPointElementList.Add(extendedEndPointElement);
                        }

                        // Base addresses are collected only for groups whose MetaData flag is true
                        // under the FAH configuration type.
                        if (baseAddressCollection != null
                         && deploymentGroupParameter.MetaData
                         && configurationType == ConfigurationType.FAH)
                        {
                            baseAddressCollection.Add(endPoint.Attributes[ConstClass.AttributeAddress].Value);
                        }

                        // HTTPS endpoints get a DNS identity for clients and for non-IIS servers;
                        // the public machine address wins when one was written.
                        if (endPointBaseAddress.Contains(ConstClass.ProtocoleHttps)
                            && (endPointGeneratorType == EndPointGeneratorType.Client || !(typeHost == TypeHost.ServicesHostIIS)))
                        {
                            string machine = endPointKeyMachineAddress;
                            if (!string.IsNullOrEmpty(optionnalPublicMachineAddress))
                            {
                                machine = optionnalPublicMachineAddress;
                            }
                            XmlElement xmlIdentity = GenerateIdentity(machine, xmlElement);
                            endPoint.AppendChild(xmlIdentity);
                        }

                        string endPointAddress = endPoint.Attributes[ConstClass.AttributeAddress].Value;
                        string uniquekey = GenerateEndPointUniqueKey((generateEndPointAddress ? string.Empty : new Uri(endPointAddress).Scheme), (generateEndPointAddress ? endPointAddress : string.Empty), string.Empty, contractWcfParameter.Name);
                        // An address already listed (exact, case-sensitive match) is skipped; in
                        // IIS without generation, an already recorded key also suppresses the
                        // endpoint.
                        if ((endPointAddressCollection == null) || (!endPointAddressCollection.Contains(endPointAddress)))
                        {
                            if ((endPointGeneratorType == EndPointGeneratorType.Server && typeHost == TypeHost.ServicesHostIIS) && !(generateEndPointAddress) && (endPointKeyCollection != null) && endPointKeyCollection.Contains(uniquekey))
                            {
                                // ne l'ajoute pas !
                            }
                            else
                            {
                                endPointXmlElementList.Add(endPoint);
                                if (endPointKeyCollection != null)
                                {
                                    endPointKeyCollection.Add(uniquekey);
                                }
                                if (endPointAddressCollection != null)
                                {
                                    endPointAddressCollection.Add(endPointAddress);
                                }
                            }
                        }
                    }
                }
            }

            return endPointXmlElementList;
        }

        /// <summary>
        /// Only basic and web HTTP count; this decides whether the http or https prefix is used.
        /// </summary>
        private static bool IsHttpBinding(BindingType bindingType)
        {
            return bindingType == BindingType.basicHttpBinding || bindingType == BindingType.webHttpBinding;
        }

        /// <summary>
        /// Builds one endpoint element with address, name, contract and implementation attributes
        /// plus clones of the shared binding and behavior attributes. Cloning lets one prepared
        /// attribute go on many elements. attributeBinding must be non-null; the other two may be
        /// null.
        /// </summary>
        private static XmlElement GenerateEndpoint(XmlElement xmlElement, bool specificAddress, string endPointBaseAddress, string name, string deploymentGroup, string serviceGroup, string contractName, string contractImplementation, ConfigurationType configurationType, bool persistentService, XmlAttribute attributeBinding, XmlAttribute attributeBindingConfiguration, XmlAttribute attributeBehaviorConfiguration)
        {
            // The contract attribute keeps the full WCF contract name, while address and name use
            // the name from the helper.
            string contractNameWithoutWcf = StandardContractsAndServicesHelper.GetContractNameFromWCFContract(contractName);
            string contractNameWithWcf = contractName;

            XmlElement xtmpElement = xmlElement.OwnerDocument.CreateElement(ConstClass.ItemEndpoint);

            XmlAttribute xtmpAttribute = xmlElement.OwnerDocument.CreateAttribute(ConstClass.AttributeAddress);
            // Specific addresses are used verbatim; otherwise the path is
            // deploymentGroup/Contract.svc, or ServiceManager/Contract.svc when name equals
            // serviceGroup.
            if (specificAddress)
            {
                xtmpAttribute.Value = endPointBaseAddress;
            }
            else if (name != serviceGroup)
            {
                xtmpAttribute.Value = endPointBaseAddress + deploymentGroup + "/" + contractNameWithoutWcf + ".svc";
            }
            else
            {
                xtmpAttribute.Value = endPointBaseAddress + ConstClass.ServiceManager + "/" + contractNameWithoutWcf + ".svc";
            }
            xtmpElement.Attributes.Append(xtmpAttribute);

            xtmpAttribute = xmlElement.OwnerDocument.CreateAttribute(ConstClass.AttributeName);
            // Example: FAH, name "cfg", persistent and contract "Orders" give
            // "FAH_cfg_persistent_Orders"; when name equals serviceGroup, a fresh GUID makes each
            // name unique per call.
            if (name == serviceGroup)
            {
                xtmpAttribute.Value = contractNameWithoutWcf + "-" + Guid.NewGuid().ToString();
            }
            else
            {
                xtmpAttribute.Value = configurationType.ToString() + "_" + name + (persistentService ? "_persistent" : "") + "_" + contractNameWithoutWcf;
            }
            xtmpElement.Attributes.Append(xtmpAttribute);

            xtmpAttribute = xmlElement.OwnerDocument.CreateAttribute(ConstClass.AttributeContract);
            xtmpAttribute.Value = contractNameWithWcf;
            xtmpElement.Attributes.Append(xtmpAttribute);

            xtmpAttribute = xmlElement.OwnerDocument.CreateAttribute(ConstClass.AttributeImplementationType);
            xtmpAttribute.Value = contractImplementation;
            xtmpElement.Attributes.Append(xtmpAttribute);

            if (!string.IsNullOrEmpty(attributeBinding.Value))
            {
                xtmpElement.Attributes.Append(attributeBinding.Clone() as XmlAttribute);
            }

            if (attributeBindingConfiguration != null && !string.IsNullOrEmpty(attributeBindingConfiguration.Value))
            {
                xtmpElement.Attributes.Append(attributeBindingConfiguration.Clone() as XmlAttribute);
            }

            if (attributeBehaviorConfiguration != null && !string.IsNullOrEmpty(attributeBehaviorConfiguration.Value))
            {
                xtmpElement.Attributes.Append(attributeBehaviorConfiguration.Clone() as XmlAttribute);
            }

            return xtmpElement;
        }

        /// <summary>
        /// Example: ("https", "", null, "C") gives
        /// "protocol:https;address:;bindingSectionName:;contractType:C;"; null address, binding or
        /// contract become empty, while a null protocol simply concatenates as empty.
        /// </summary>
        private static string GenerateEndPointUniqueKey(string protocol, string address, string binding, string contract)
        {
            string s = "protocol:" + protocol + ";" +
                    "address:" + (address ?? string.Empty) + ";" +
                    "bindingSectionName:" + (binding ?? string.Empty) + ";" +
                    "contractType:" + (contract ?? string.Empty) + ";";
            return s;
        }

        /// <summary>
        /// Example: "Sales", "2", "G1" give headers with children SpecificAddress, Sales_2 and G1;
        /// each name must be a valid XML name or CreateElement throws XmlException.
        /// </summary>
        private static XmlElement GenerateHeadersEndPointClientForSpecificAddress(string applicationName, string version, string deploymentGroupName, XmlElement parentElement)
        {
            XmlElement workingElement;
            XmlElement subElement;

            // for specificAddress
            workingElement = parentElement.OwnerDocument.CreateElement("headers");
            subElement = parentElement.OwnerDocument.CreateElement("SpecificAddress");
            workingElement.AppendChild(subElement);

            // for applicationName
            subElement = parentElement.OwnerDocument.CreateElement(applicationName + (string.IsNullOrWhiteSpace(version)? string.Empty : "_" + version));
            workingElement.AppendChild(subElement);

            // for deploymentGroup name
            subElement = parentElement.OwnerDocument.CreateElement(deploymentGroupName);
            workingElement.AppendChild(subElement);

            return workingElement;
        }

        private static XmlElement GenerateHeadersEndPointClientForAppDirectory(bool requestAppDirectory, XmlElement parentElement)
        {
            XmlElement workingElement;
            XmlElement subElement;

            workingElement = parentElement.OwnerDocument.CreateElement("headers");
            subElement = parentElement.OwnerDocument.CreateElement("RequestAppDirectory");
            workingElement.AppendChild(subElement);

            // bool.ToString gives "True" or "False"; the shown caller passes only true, so the
            // second child is named True.
            subElement = parentElement.OwnerDocument.CreateElement(requestAppDirectory.ToString());
            workingElement.AppendChild(subElement);

            return workingElement;
        }

        private static XmlElement GenerateIdentity(string machineAddress, XmlElement parentElement)
        {
            XmlElement xtmpElementParent;
            XmlElement xtmpElement;
            XmlAttribute xtmpAttribute;

            xtmpElementParent = parentElement.OwnerDocument.CreateElement("identity");

            xtmpElement = parentElement.OwnerDocument.CreateElement("dns");
            xtmpAttribute = parentElement.OwnerDocument.CreateAttribute("value");
            // The DNS identity takes word 1 of the machine address split on ':', so the port part
            // does not reach the dns value.
            xtmpAttribute.Value = Lanlavik.StringHelper.ExtractWord(1, machineAddress, ":");
            xtmpElement.Attributes.Append(xtmpAttribute);

            xtmpElementParent.AppendChild(xtmpElement);

            return xtmpElementParent;
        }
    }
}
