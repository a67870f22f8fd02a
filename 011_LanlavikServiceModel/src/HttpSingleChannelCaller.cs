/*
 * Sends one request for a contract to its HTTP single-channel endpoint and returns the response
 * text. Call first finds the contract's deployment group in the client deployments, or else the
 * server deployments, and wraps it in a ContractAddressElement that also settles http versus
 * https. The target URI is then chosen from four sources in order: an address overload published
 * through the ServiceProvider's management events, rewritten by
 * BuildSingleChannelAddressFromAppDirectoryAddress; the configured address with a WebCore suffix;
 * a fixed bootstrap path for the IS-AD application; and finally host, application and version. The
 * request goes out as JSON through one lazily created HttpClient shared by all instances.
 */
namespace Lanlavik.ServiceModel
{
    using System.Net.Http;
    using System.Text;
    using Newtonsoft.Json;
    using System;
    using System.Net.Http.Headers;
    using Lanlavik.Runtime;
    using System.Threading.Tasks;
    using Lanlavik.ServiceModel.Configuration;
    using System.Globalization;
    using Lanlavik.Data;
    using Lanlavik.Diagnostics;
    using System.Text.RegularExpressions;
    using System.Collections.Generic;
    using System.Linq;

    #region Lanlavik.ServiceModel class

    /// <summary>
    /// Classe permettant de make le call sur le nouveau service webcore
    /// </summary>
    internal class HttpSingleChannelCaller : ISingleChannelCaller
    {
        /// <summary>
        /// Adresse du service central
        /// </summary>
        private const string _defaultBaseAddress = "localhost";

        /// <summary>
        /// Protocole par défaut
        /// </summary>
        private const string _defaultBaseProtocol = "http";

        /// <summary>
        /// Composant par défaut
        /// </summary>
        private const string _defaultSingleChannelTag = "WebCore";

        /// <summary>
        /// Virtual path du controller
        /// </summary>
        private const string _defaultControllerSegment = "api/singleChannel";

        /// <summary>
        /// Call the singleChannel service
        /// </summary>
        /// <param name="contractFullName">Contract full name (Ex : Lanlavik.Bases.ExternalContracts.GPIWC.IGPSystemV4 )</param>
        /// <param name="request">Content</param>
        /// <param name="accessToken">Access token</param>
        /// <returns>Response of the call</returns>
        public async Task<string> Call(ServiceProvider serviceProvider, string contractFullName, string request, string accessToken)
        {
            // Null when no deployment for the provider's current configuration declares this
            // contract; the call is then skipped and an empty string is returned.
            ContractAddressElement contractAddress = GetContractAddressElement(serviceProvider, contractFullName);
            string response = "";

            if (contractAddress != null)
            {
                string singleChannelTag = _defaultSingleChannelTag;
                string controllerSegment = _defaultControllerSegment;
                string protocol;
                // Default and Off both lead to http; only an explicit On selects https.
                switch (contractAddress.SecurityMode)
                {
                    case SecurityModeValue.Off:
                        protocol = _defaultBaseProtocol;
                        break;
                    case SecurityModeValue.On:
                        protocol = "https";
                        break;
                    default:
                        protocol = _defaultBaseProtocol;
                        break;
                }

                //Nouvelle version surcharge optionnelle d'adresse single channel
                string requestUri = "";

                //Nouvelle version avec surcharge centralisé dans les events des ServiceProvider
                requestUri = GetOverloadAddress(serviceProvider, contractFullName, protocol, controllerSegment);

                //Ancienne version
                if (string.IsNullOrEmpty(requestUri) && !string.IsNullOrEmpty(contractAddress.Address))
                {
                    requestUri = contractAddress.Address + "_" + singleChannelTag + "/" + controllerSegment;
                }

                //Cas du contrat IS-AD permettant le bootstrap du IS-Central
                if (string.IsNullOrEmpty(requestUri) && contractAddress != null && !string.IsNullOrEmpty(contractAddress.ApplicationName) && contractAddress.ApplicationName.Equals("IS-AD", StringComparison.OrdinalIgnoreCase))
                    requestUri = $"{protocol}://{contractAddress.HostName}/{contractAddress.ApplicationName}/ToolsSingleChannelWebDeployment{(string.Equals(protocol, "https", StringComparison.OrdinalIgnoreCase) ? "_Secure" : "")}_{serviceProvider.CurrentConfigurationType}/Lanlavik.SingleChannel.ISingleChannelService.svc/{controllerSegment}";

                if (string.IsNullOrEmpty(requestUri))
                {
                    var appName = $"{contractAddress.ApplicationName}{(contractAddress.Version.IsNotNullOrEmpty() ? $"_{contractAddress.Version}" : string.Empty)}_{singleChannelTag}";

                    requestUri = $"{protocol}://{contractAddress.HostName}/{appName}/{controllerSegment}";
                }

                // The request is already a string, and serializing it again sends it as a JSON
                // string literal, quoted and escaped, rather than as the raw text.
                var jsonContent = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                var message = new HttpRequestMessage(HttpMethod.Post, requestUri);
                message.Content = jsonContent;
                // The token is set on this message and not on the shared client's default headers,
                // so concurrent calls with different tokens do not affect each other.
                message.Headers.Add("Authorization", $"Bearer {accessToken}");

                // Every URI built above is absolute when its source address is, and an absolute
                // URI takes precedence over the client's localhost base address.
                var responsePost = await _client.Value.SendAsync(message);
                if (responsePost.IsSuccessStatusCode)
                {
                    // On traite la réponse
                    string jsonResponse = await responsePost.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(jsonResponse))
                    {
                        // The body is read as a JSON string literal, mirroring how the request was
                        // encoded; an empty body leaves the response as an empty string.
                        response = (string)JsonConvert.DeserializeObject(jsonResponse);
                    }
                }
                else
                {
                    // A non-success status is only traced as a warning; the caller receives an
                    // empty string rather than an exception.
                    Trace.WriteLine($"HttpSingleChannelCaller.Call :\u202F Response unsuccess with code {responsePost.StatusCode} and reason : {responsePost.ReasonPhrase}", TraceLevel.Warning);
                }
            }

            return response;
        }

        /// <summary>
        /// Vérifie si des points de terminaisons ont été surcharger dans le Service Provider. Si c'est le cas, créer une adresse valide pour l'appel au single channel
        /// </summary>
        /// <param name="serviceProvider">Instance de ServiceProvider realisant l'appel</param>
        /// <param name="contractName">Nom du contrat appeler</param>
        /// <param name="protocolToUse">Protocole à utiliser défaut : http</param>
        /// <param name="controllerSegmentToUse">Segment du controlleur pour le single channel défaut: api/singleChannel</param>
        private static string GetOverloadAddress(ServiceProvider serviceProvider, string contractName, string protocolToUse, string controllerSegmentToUse)
        {
            // Collects the overload entries that the ServiceProvider exposes through its
            // management events.
            var overloadFromSPM = serviceProvider.GetServiceProviderManagementEvents<SingleChannelOverloadContractAddress>();

            //L'overload n'existe pas, retour default
            if (overloadFromSPM.IsEmpty())
            {
                // An empty string tells Call to fall back to the configured addresses.
                return "";
            }

            //L'overload existe, retour de l'adresse surchargé convertit
            var serviceAddress = overloadFromSPM.Where(address => address.ContractName == contractName).FirstOrDefault()?.Address;

            // The contract name must match exactly; with no matching entry the address is null,
            // the builder returns an empty string, and Call falls back. A matching address the
            // builder cannot parse throws InvalidOperationException out of Call.
            return BuildSingleChannelAddressFromAppDirectoryAddress(serviceAddress, serviceProvider.CurrentConfigurationType, protocolToUse, controllerSegmentToUse);
        }

        /// <summary>
        /// Construction de l'adresse d'un service webcore à partir de l'adresse d'un service classique trouvé dans le IS-AD 
        /// </summary> 
        /// <param name="serviceAddress">Adresse du service webcore</param>
        /// <param name="configurationType">Type de configuration du service webcore</param>
        /// <param name="protocolToUse">Protocole à utiliser défaut : http</param>
        /// <param name="controllerSegmentToUse">Segment du controlleur pour le single channel défaut: api/singleChannel</param>
        internal static string BuildSingleChannelAddressFromAppDirectoryAddress(string serviceAddress, ConfigurationType configurationType, string protocolToUse = _defaultBaseProtocol, string controllerSegmentToUse = _defaultControllerSegment)
        {
            // A missing address yields an empty string, which callers treat as no overload.
            if (string.IsNullOrEmpty(serviceAddress))
            {
                return "";
            }

            string protocol;
            string baseAddress;
            string port;
            string firstSegment;

            bool isSingleChannelAddress = true;

            //modification de a regex car le pattern ne reconnaissait pas le premier segment si le nom d'application avait un '.' dont un apres le dernier segment
            string pattern = string.Format(CultureInfo.InvariantCulture, @"^(?<{0}>[\w.]+):\/\/(?<{1}>[\w.-]+)(:(?<{2}>\d+))?\/(?<{3}>(?<{4}>[a-zA-Z0-9\-.]+)_(?<{5}>[a-zA-Z0-9\-.]+)(?<{6}>_{8})?)\/(?<{7}>[\w\/.]*)$",
                                            "protocol",
                                            "baseAddress",
                                            "port",
                                            "firstSegment",
                                            "application",
                                            "version",
                                            "isCore",
                                            "endSegments",
                                            _defaultSingleChannelTag);

            Regex regex = new Regex(pattern, RegexOptions.ExplicitCapture | RegexOptions.Singleline);

            Match match = regex.Match(serviceAddress);
            if (match.Success)
            {
                protocol = match.Groups["protocol"].Value;
                baseAddress = match.Groups["baseAddress"].Value;
                port = match.Groups["port"].Value;
                firstSegment = match.Groups["firstSegment"].Value;
                string applicationSegment = match.Groups["application"].Value;
                string version = match.Groups["version"].Value;
                // A non-empty isCore means the address already points at a WebCore single-channel
                // application.
                isSingleChannelAddress = !string.IsNullOrEmpty(match.Groups["isCore"].Value);

                string endSegment = match.Groups["endSegments"].Value;

                // Returned unchanged, including its own protocol; the protocol and controller
                // arguments apply only to rewritten addresses.
                if (isSingleChannelAddress)
                {
                    /* L'adresse est déjà une adresse de Single Channel, pas besoin de la modifier */
                    return serviceAddress;
                }
                else
                {
                    string singleChannelApplicationSegment = applicationSegment + (version.IsNotNullOrEmpty() ? $"_{version}" : string.Empty);

                    // "_Secure" is inserted only when the target protocol is https, compared
                    // case-insensitively, and the configuration type name is appended, e.g.
                    // "ToolsSingleChannelWebDeployment_Secure_Local/Lanlavik.SingleChannel.ISingleChannelService.svc".
                    string thirdSegment = $"ToolsSingleChannelWebDeployment{(string.Equals(protocolToUse, "https", StringComparison.OrdinalIgnoreCase) ? "_Secure" : "")}_{configurationType}/Lanlavik.SingleChannel.ISingleChannelService.svc";

                    string singleChannelAddress = protocolToUse + "://" + baseAddress + (port.IsNullOrEmpty() ? "" : ":" + port) + "/" + singleChannelApplicationSegment + "/" + thirdSegment + "/" + controllerSegmentToUse;

                    return singleChannelAddress;
                }
            }

            // Any non-empty address that does not match the pattern ends here; the exception is
            // not caught in this class.
            throw new InvalidOperationException("The address obtained from the Application Directory is not valid.");
        }

        /// <summary>
        /// Méthode permettant de récupérer l'élément contenant l'adresse du service webcore depuis la configuration
        /// </summary>
        /// <param name="contractFullName">Contract full name (Ex : Lanlavik.Bases.ExternalContracts.GPIWC.IGPSystemV4 )</param>
        private static ContractAddressElement GetContractAddressElement(ServiceProvider serviceProvider, string contractFullName)
        {
            // Deployments are matched on both the provider's configuration type and its current
            // client configuration name.
            if (serviceProvider != null && !string.IsNullOrEmpty(contractFullName))
            {
                //Vérification dans les déploiements client
                ClientDeployment clientDeploy = ConfigurationDeployment.Instance.ClientDeploymentCollection.FirstOrDefault(cc => cc.ConfigurationType == serviceProvider.CurrentConfigurationType && cc.Name == serviceProvider.CurrentClientConfiguration);
                // Server deployments are searched only when no client deployment matches; a
                // matching client deployment that lacks the contract ends the search with no
                // result.
                if (clientDeploy != null)
                {
                    // Takes the first deployment group in which any service group lists the
                    // contract under its full name.
                    DeploymentGroup deploymentGroup = clientDeploy.DeploymentGroupCollection.Values.FirstOrDefault(dg => dg.ServiceGroupCollection.Values.Any(sg => sg.ContractCollection.ContainsKey(contractFullName)));

                    if (deploymentGroup != null)
                    {
                        return new ContractAddressElement(deploymentGroup, ConfigurationDeployment.Instance.ClientApplicationParameterCollection);
                    }
                }
                else
                {
                    //Vérification dans les déploiements serveurs
                    ServerDeployment serverDeploy = ConfigurationDeployment.Instance.ServerDeploymentCollection.FirstOrDefault(sd => sd.ConfigurationType == serviceProvider.CurrentConfigurationType && sd.Name == serviceProvider.CurrentClientConfiguration);
                    if (serverDeploy != null)
                    {
                        // Server deployments are searched through the groups they consume, paired
                        // with the server application parameters instead of the client ones.
                        DeploymentGroup deploymentGroup = serverDeploy.ConsumeGroupCollection.Values.FirstOrDefault(dg => dg.ServiceGroupCollection.Values.Any(sg => sg.ContractCollection.ContainsKey(contractFullName)));

                        if (deploymentGroup != null)
                        {
                            return new ContractAddressElement(deploymentGroup, ConfigurationDeployment.Instance.ServerApplicationParameterCollection);
                        }
                    }
                }
            }

            // Reached for every failed lookup, including an empty contract name, and logged at
            // error level before null is returned.
            Trace.WriteLine(string.Format("HTTPSingleChannelCaller : Pas d'informations de binding trouvé pour le contract {0} dans la configration {1} - {2}", contractFullName, serviceProvider.CurrentClientConfiguration, serviceProvider.CurrentConfigurationType), TraceLevel.Error);

            return null;
        }


        #region Private Methods
        private static HttpClient InitializeHttpClient()
        {
            HttpClient client = new HttpClient();

            // The base address is only a default; Call sends absolute URIs.
            client.BaseAddress = new Uri("http://" + _defaultBaseAddress);

            return client;
        }

        /// <summary>
        /// The base address argument is ignored and the shared client is returned.
        /// </summary>
        protected virtual HttpClient GetHttpClient(string baseAddress)
        {
            return _client.Value;
        }
        #endregion

        #region ContractAddressElement class   /* Désaérialise l element config */

        /// <summary>
        /// Snapshot of a deployment group's address data plus the security mode resolved from the
        /// matching application parameter entry.
        /// </summary>
        internal class ContractAddressElement
        {
            internal ContractAddressElement(DeploymentGroup deploymentGroup, Dictionary<string, ApplicationParameter> applicationParameters)
            {
                this.HostName = deploymentGroup.MachineAddress;
                this.ApplicationName = deploymentGroup.ApplicationName;
                this.Version = deploymentGroup.Version;
                this.Address = deploymentGroup.Address;
                this.RequestAppDirectory = deploymentGroup.RequestAppDirectory;
                // When the group's parameter has no entry, SecurityMode keeps its enum default
                // value.
                if (applicationParameters.ContainsKey(deploymentGroup.Parameter))
                {
                    if (applicationParameters[deploymentGroup.Parameter] != null && applicationParameters[deploymentGroup.Parameter].NonSecureApplicationParameter != null)
                    {
                        this.SecurityMode = applicationParameters[deploymentGroup.Parameter].NonSecureApplicationParameter.SecurityModeValue;
                        // An explicit non-secure setting wins; only Default defers to the base
                        // binding.
                        if (this.SecurityMode == SecurityModeValue.Default && applicationParameters[deploymentGroup.Parameter].BaseParameter != null && applicationParameters[deploymentGroup.Parameter].BaseParameter.Binding != null)
                        {
                            // A binding with security None maps to Off; any other binding security
                            // mode maps to On, which makes Call use https.
                            this.SecurityMode = applicationParameters[deploymentGroup.Parameter].BaseParameter.Binding.Security == System.ServiceModel.SecurityMode.None ? SecurityModeValue.Off : SecurityModeValue.On;
                        }
                    }
                    else
                    {
                        // A parameter entry that is null or lacks a non-secure part resolves to
                        // Default, which Call treats as http.
                        this.SecurityMode = SecurityModeValue.Default;
                    }
                }                   
            }

            public string HostName { get; set; }

            public string ApplicationName { get; set; }

            public string Version { get; set; }

            public string Address { get; set; }

            public bool RequestAppDirectory { get; set; }

            public SecurityModeValue SecurityMode { get; set; }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// singleton HttpClient
        /// </summary>
        private static readonly Lazy<HttpClient> _client = new Lazy<HttpClient>(() => InitializeHttpClient());
        #endregion
    }
    #endregion
}
