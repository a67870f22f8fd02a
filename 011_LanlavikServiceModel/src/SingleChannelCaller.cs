using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Lanlavik.Diagnostics;
using Lanlavik.Security;
using Lanlavik.ServiceModel.Security;
using Lanlavik.ServiceModel.Serialization;
using System.Threading.Tasks;

namespace Lanlavik.ServiceModel
{
    /// <summary>
    ///     Utilitaire permettant d'effectuer des appels dynamiques vers le service NavisionWcfHost.
    /// </summary>
    public class SingleChannelCaller
    {
        private readonly ISingleChannelCaller _defaultCaller;
        private readonly ISingleChannelSerializer _serializer;
        private static ISingleChannelCaller _overridedCaller;
        private readonly ServiceEndpointsSecurityContext _serviceEndpointsSecurityContext;
        private readonly TokensContext _tokenRepository;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleChannelCaller"/> class.
        /// </summary>
        /// <param name="caller">The caller.</param>
        /// <param name="serializer">The serializer.</param>
        /// <param name="tokenRepositoryAccessor">The token repository accessor.</param>
        public SingleChannelCaller(ISingleChannelCaller caller, ISingleChannelSerializer serializer, ITokensContextAccessor tokenRepositoryAccessor)
        {
            // Only the accessor is checked; a null caller or serializer is accepted here and fails
            // later, on the first call.
            Requires.NotNull(tokenRepositoryAccessor, nameof(tokenRepositoryAccessor));

            _defaultCaller = caller;
            _serializer = serializer;
            // Built per instance, so the endpoint warning setting read in TraceUnauthenticateCall
            // belongs to this caller.
            _serviceEndpointsSecurityContext = new ServiceEndpointsSecurityContext();
            // The tokens context is read once at construction; a later change in the accessor is
            // not seen by this instance.
            _tokenRepository = tokenRepositoryAccessor.TokensContext;
        }

        /// <summary>
        /// Gets the caller, if an overridded caller is defined, it is returned.
        /// Otherwise, the default caller is returned.
        /// </summary>
        private ISingleChannelCaller Caller
        {
            // The override is static, so once set it replaces the default caller of every instance
            // in the process until it is set back to null.
            get { return _overridedCaller ?? _defaultCaller; }
        }

        /// <summary>
        /// Overrides the caller used to perform a call asynchronously.
        /// </summary>
        /// <param name="caller">
        /// The caller.
        /// </param>
        internal static void OverrideCaller(ISingleChannelCaller caller)
        {
            // Passing null restores each instance's own default caller.
            _overridedCaller = caller;
        }

        /// <summary>
        /// Call a single service operation.
        /// </summary>
        /// <param name="contractType">
        /// The type of the contractType.
        /// </param>
        /// <param name="methodName">
        /// The name of the operation to call.
        /// </param>
        /// <param name="parameters">
        /// The service operation parameters.
        /// </param>
        /// <param name="clientContext">
        /// The client context which hold the context to transfer.
        /// </param>
        /// 
        /// <returns>
        /// The response of the service operation.
        /// </returns>
        /// 
        /// <exception cref="System.ArgumentNullException">
        /// If the Wcf service returns a <see langword="null"/> response.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// If the Wcf service returns a response with an error specified as a non null or empty string.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Proper null check is done in CallSynchronous.")]
        public async Task<SingleChannelCallResponse> Call(ServiceProvider serviceProvider, Type contractType, string methodName,
            SingleChannelCallParameter[] parameters, ClientContextBase clientContext)
        {
            // The token is resolved before the request is built, so an unauthenticated call is
            // traced even if serialization then fails. serviceProvider and clientContext are
            // dereferenced without a check, so a null for either throws NullReferenceException.
            string accessToken = TryFoundAccessTokenOnAllProviders(contractType, methodName, parameters, serviceProvider.AuthenticationInfosProviders, clientContext);
            // Context properties are serialized into a string and carried in the request body, not
            // sent as message headers.
            SingleChannelCallResponse response = await Call(serviceProvider, contractType.FullName, SingleChannelCallerFactory.CreateRequest(contractType, methodName, parameters, _serializer.SerializeContextProperties(clientContext.Properties)), accessToken);
            return response;
        }

        /// <summary>
        /// Call a single service operation.
        /// </summary>
        /// <param name="contractFullName">
        /// The contract to use.
        /// </param>
        /// <param name="request">
        /// The request to serialize.
        /// </param>
        /// 
        /// <exception cref="ArgumentNullException">
        /// If the <paramref name="request"/> argument is <see langword="null" />.
        /// </exception>
        /// 
        /// <returns>
        /// The response of the service operation.
        /// </returns>
        internal async Task<SingleChannelCallResponse> Call(ServiceProvider serviceProvider, string contractFullName, SingleChannelCallRequest request, string accessToken)
        {
            var serializedRequest = _serializer.SerializeRequest(request);
            // The static override, when set, takes this call instead of the default caller.
            var serializedResponse = await Caller.Call(serviceProvider, contractFullName, serializedRequest, accessToken);
            // Un appel ne peut pas renvoyer null, si on a pas de réponse : on lève une exception spécifique
            if (string.IsNullOrEmpty(serializedResponse))
            {
               // On prévient qu'en cas d'exception dans le Dispatching, on a pas forcément de réponse (et le framework WCF ne nous aide pas pour les Fault de type Messages qui n'ont pas de contrat)
               throw new UnreachableServerException();
            }
            // A non-empty reply is deserialized as is; an Error or Exception it carries is passed
            // back to the caller and not thrown here.
            return _serializer.DeserializeResponse(serializedResponse);
        }

        /// <summary>
        /// Search for an access token asynchronous on all providers (the context and the required duration will change access token retrieving)
        /// </summary>
        /// <param name="contractType">Contract used to call service</param>
        /// <param name="methodName">Method called</param>
        /// <param name="parameters">Parameters of called method</param>
        /// <param name="authProviders">The list of authentication providers to search in.</param>
        /// <param name="clientContext">The current client context</param>
        /// <returns>
        /// The current access token if available, otherwise an empty string is returned.
        /// </returns>
        private string TryFoundAccessTokenOnAllProviders(Type contractType, string methodName, SingleChannelCallParameter[] parameters, IEnumerable<Security.IAuthenticationInfoProvider> authProviders, ClientContextBase clientContext)
        {
            // Starts empty so that, if no provider gives a token, the result is an empty string
            // rather than null.
            var token = string.Empty;
            token = TryFoundAccessToken(authProviders, clientContext, token);
            // Project-specific providers take precedence; the global collection is searched only
            // when they yield nothing.
            if (string.IsNullOrEmpty(token))
            {
                // Si aucun fournisseur de creditentielle J'ai pas réussi alors je parcours tous les fournisseurs de la factory (pour les projets qui n'auraient pas spécifié de fournisseur d'authentification sur leur site)
                token = TryFoundAccessToken(GlobalAuthenticationInfoProvidersCollection.Instance.InfoProviders, clientContext, token);
            }
            // An empty token does not stop the call; it goes out unauthenticated and is only
            // traced.
            if (string.IsNullOrEmpty(token))
            {
                // Si aucun fournisseur n'est parvenu à fournir un token de sécurité, on trace le fait qu'il s'agit d'un appel non authentifié
                TraceUnauthenticateCall(contractType, methodName, parameters);
            }
            return token;
        }

        /// <summary>
        /// Try to find an access token with all authentification providers
        /// </summary>
        /// <param name="authProviders">The list of authentication providers to search in.</param>
        /// <param name="clientContext">The current client context</param>
        /// <param name="token">The access token used</param>
        /// <returns>An authentication access token (if found any, otherwise returned value is empty)</returns>
        private string TryFoundAccessToken(IEnumerable<IAuthenticationInfoProvider> authProviders, ClientContextBase clientContext, string token)
        {
            // Providers are tried in enumeration order and the first non-empty token wins.
            foreach (IAuthenticationInfoProvider provider in authProviders)
            {
                try
                {
                    // The token from the previous provider is overwritten, so a failed attempt
                    // that returns empty resets it before the next provider is tried.
                    token = FindAnAccessToken(null, provider, clientContext);
                    if(!string.IsNullOrEmpty(token))
                        break;
                }
                catch (Exception ex)
                {
                    // A provider that throws is logged and skipped, so one broken provider cannot
                    // block the others.
                    Lanlavik.Diagnostics.Trace.WriteLine(string.Format("Erreur de calcul de l'ID d'authent {0}", ex), Lanlavik.Diagnostics.TraceLevel.Warning);
                }
            }
            return token;
        }

        /// <summary>
        ///     Calcul de l'id d'authentification le plus adapté à l'appel d'une méthode de service Web
        /// </summary>
        /// <param name="applicationName">string contenant le code de l'application</param>
        /// <param name="authProvider">Implémentation permettant d'obtenir le tenant en fonction de l'application et du contexte du client</param>
        /// <returns>string contenant l'id d'authentification</returns>
        private string FindAnAccessToken(string applicationName, IAuthenticationInfoProvider authProvider, ClientContextBase clientContext)
        {
            string accessToken = string.Empty;
            // The application name is always null from this class, so providers must work from the
            // client context alone.
            TenantScheme? tenantScheme = authProvider.GetTenantScheme(applicationName, clientContext);
            // tenantScheme.Value is read before the HasValue test, so a provider returning null
            // throws InvalidOperationException here; TryFoundAccessToken catches it and moves on.
            Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "AuthentificationClientMessageInspector.HasFoundAnAccessToken. Tenant utilisé : {0}, {1}, {2}, {3}"
                                                    , tenantScheme.Value.ApplicationName
                                                    , tenantScheme.Value.DomainId
                                                    , tenantScheme.Value.DomainComplement
                                                    , tenantScheme.Value.UserIdentifier), TraceLevel.Warning);

            if (tenantScheme.HasValue)
            {
                // The token repository is keyed by the full tenant scheme: application, domain,
                // complement and user.
                accessToken = _tokenRepository.ReadAccessToken(tenantScheme.Value);
            }
            return accessToken;
        }

        /// <summary>
        /// Tracer l'appel non authentifié avec le contrat, la méthode, et les paramètres
        /// </summary>
        /// <param name="contractType">contrat de l'appel</param>
        /// <param name="methodName">nom de la méthode</param>
        /// <param name="scParameters">paramètres</param>
        private void TraceUnauthenticateCall(Type contractType, string methodName, SingleChannelCallParameter[] scParameters)
        {
            // Tracing happens only when endpoint security is set to Warning; in every
            // other mode, unauthenticated calls go untraced.
            if (_serviceEndpointsSecurityContext.ServiceEndpointsAuthentication == ServiceEndpointsSecurityActivation.Warning)
            {
                // scParameters must be non-null, or Select throws before anything is traced.
                var parameters = scParameters.Select(item => item.Value).ToArray();
                ServiceAuthenticationChecker.TraceUnauthenticateCall(contractType, methodName, parameters);
            }
        }
    }
}
