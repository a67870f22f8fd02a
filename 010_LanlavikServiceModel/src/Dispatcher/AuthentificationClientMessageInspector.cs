/*
 * Adds authentication headers to each outgoing WCF request on the client side. For an operation
 * not marked anonymous, it asks the providers passed to the constructor for a tenant scheme, then
 * the global providers, and uses that scheme to look up an access token; the first token found
 * becomes the Authorization header. When no provider yields a token, it logs a warning if the
 * security context asks for one and adds any custom headers the providers supply. The host and
 * application name come from the service address; they are computed once, on the first request,
 * and kept in fields shared by all later calls.
 */
using Lanlavik.Data;
using Lanlavik.Diagnostics;
using Lanlavik.IdentityModel;
using Lanlavik.ServiceModel.Security;
using Lanlavik.Security;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Text;

namespace Lanlavik.ServiceModel.Dispatcher
{
    /// <summary>
    /// Enable to add out bound token in Message
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Cette classe est contrainte par l'héritage")]
    public sealed class AuthentificationClientMessageInspector : IClientMessageInspector, IAuthentificationInspector
    {
        /// <summary>
        /// Client context handed to every provider when it resolves a tenant scheme or builds a
        /// custom header.
        /// </summary>
        private readonly ClientContextBase _context;

        /// <summary>
        /// Providers specific to this endpoint; BeforeSendRequest tries them before the global
        /// provider collection.
        /// </summary>
        private readonly Collection<IAuthenticationInfoProvider> _authProviders;

        private readonly string _adressService;

        /// <summary>
        /// SOAP actions sent without any token; IsAnonymous compares request.Headers.Action against
        /// these strings exactly.
        /// </summary>
        private readonly ConcurrentBag<string> _anonymousOperations = new ConcurrentBag<string>();

        private readonly IServiceEndpointsSecurityContext _serviceEndpointsSecurityContext;

        /// <summary>
        /// Filled lazily by GetMessageInfos on the first request, then reused for every later
        /// request through this inspector.
        /// </summary>
        private string _host = string.Empty;

        private string _applicationName = string.Empty;

        /// <summary>
        /// Guards the one-time parsing of the service address, so concurrent first requests do not
        /// compute _host and _applicationName at the same time.
        /// </summary>
        private readonly Object firstCallLock = new Object();

        /// <summary>
        /// Instancie <see cref="AuthentificationClientMessageInspector"/>
        /// </summary>
        public AuthentificationClientMessageInspector(ClientContextBase context, Collection<IAuthenticationInfoProvider> authenticationInfo, 
            string addressService, IServiceEndpointsSecurityContext serviceEndpointsSecurityContext)
        {
            _context = context;
            _authProviders = authenticationInfo;
            _adressService = addressService;
            _serviceEndpointsSecurityContext = serviceEndpointsSecurityContext;
        }

        /// <summary>
        /// Ajoute une opération comme anonyme (pas de jeton dans l'entête)
        /// </summary>
        public void AddAnonymous(string operation)
        {
            // Contains is a linear LINQ scan of the bag, and the check and the add are two
            // separate steps; a duplicate entry would not change the result of IsAnonymous.
            if (_anonymousOperations.Contains(operation) == false)
            {
                _anonymousOperations.Add(operation);
            }
        }


        void IClientMessageInspector.AfterReceiveReply(ref Message reply, object correlationState)
        {
            // On ne fait rien après la réception de la réponse
        }

        /// <summary>
        /// Returns null because nothing is correlated with the reply, and AfterReceiveReply does
        /// nothing with it.
        /// </summary>
        object IClientMessageInspector.BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // On vérifie que les paramètres ne sont pas nuls
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (channel == null)
            {
                throw new ArgumentNullException("channel");
            }

            if (IsAnonymous(request))
            {
                return null;
            }

            // The application name taken from the address is the key the providers use to pick a
            // tenant scheme; the method name is used only for tracing and custom headers.
            var (host, applicationName, method) = GetMessageInfos(ref request);

            // Endpoint providers take priority: once one of them yields a token, the global
            // providers are not consulted and no custom header is added.
            if (TryAddTokenToHeaders(request, applicationName, _authProviders))
            {
                return null;
            }

            if (TryAddTokenToHeaders(request, applicationName, GlobalAuthenticationInfoProvidersCollection.Instance.InfoProviders))
            {
                return null;
            }

            // Reached only when neither provider collection produced a token.
            TraceMisauthenticatedCall(host, applicationName, method);

            // Custom headers are added only on this no-token path, first from the endpoint
            // providers and then from the global ones, so both sets can end up on the same
            // message.
            AddCustomHeaders(applicationName, method, request, _authProviders);
            AddCustomHeaders(applicationName, method, request, GlobalAuthenticationInfoProvidersCollection.Instance.InfoProviders);

            return null;
        }

        /// <summary>
        /// Stops at the first provider that adds a token, so a request carries at most one
        /// Authorization header from this path.
        /// </summary>
        private bool TryAddTokenToHeaders(Message request, string applicationName, IEnumerable<IAuthenticationInfoProvider> authProviders)
        {
            var accessTokenFound = false;

            foreach (var authProvider in authProviders)
            {
                try
                {
                    if (HasFoundAnAccessToken(applicationName, authProvider, request))
                    {
                        accessTokenFound = true;

                        break;
                    }
                }
                catch (Exception ex)
                {
                    // A provider that throws is logged at verbose level and skipped, so the search
                    // moves on to the next provider instead of failing the call.
                    Lanlavik.Diagnostics.Trace.WriteLine(string.Format("Erreur de calcul de l'ID d'authent {0}", ex), Lanlavik.Diagnostics.TraceLevel.Verbose);
                }
            }
            return accessTokenFound;
        }

        private bool HasFoundAnAccessToken(string applicationName, IAuthenticationInfoProvider authProvider, Message request)
        {
            TenantScheme? tenantScheme = default;
            var tokenIsValid = false;

            // The tenant scheme selects which stored token to read, so it is resolved before any
            // token lookup.
            tenantScheme = authProvider.GetTenantScheme(applicationName, _context);

            Lanlavik.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "AuthentificationClientMessageInspector.HasFoundAnAccessToken. Tenant utilisé : {0}, {1}, {2}, {3}", tenantScheme.Value.ApplicationName, tenantScheme.Value.DomainId, tenantScheme.Value.DomainComplement, tenantScheme.Value.UserIdentifier), Lanlavik.Diagnostics.TraceLevel.Verbose);

            if (tenantScheme.HasValue)
            {
                // Reads from the shared token context; a null or empty result counts as no token,
                // and the search continues with the next provider.
                string accessToken = TokensContextAccessor.Instance.TokensContext.ReadAccessToken(tenantScheme.Value);

                if (!accessToken.IsNullOrEmpty())
                {
                    AddTokenToHeaders(request, accessToken);

                    tokenIsValid = true;
                }
            }

            return tokenIsValid;
        }

        private bool IsAnonymous(Message request)
        {
            return _anonymousOperations.Contains(request.Headers.Action);
        }

        private void AddCustomHeaders(string applicationName, string method, Message request, IEnumerable<IAuthenticationInfoProvider> authProviders)
        {
            foreach (var authProvider in authProviders)
            {
                var customHeader = authProvider.GetAuthenticationHeader(applicationName, method, _context);
                if (customHeader != null && customHeader.HeaderKey.IsNotNullOrEmpty() && customHeader.HeaderValue.IsNotNullOrEmpty())
                {
                    AddCustomAuthenticationHeader(request, customHeader);
                }
            }
        }

        /// <summary>
        /// The header is named "Bearer" in the "Authorization" namespace, the same name and
        /// namespace the server dispatcher passes to GetHeader when it extracts the token.
        /// </summary>
        internal static void AddTokenToHeaders(Message request, string token)
        {
            MessageHeader<string> tokenHeader = new MessageHeader<string>(token);

            MessageHeader untypeHeaderToken = tokenHeader.GetUntypedHeader("Bearer", "Authorization");

            request.Headers.Add(untypeHeaderToken);
        }

        private static void AddCustomAuthenticationHeader(Message request, CustomHeader customHeader)
        {
            MessageHeader<string> tokenHeader = new MessageHeader<string>(customHeader.HeaderValue);

            // The provider's Name becomes the header name and HeaderKey its namespace;
            // AddCustomHeaders has already rejected headers with an empty key or value.
            MessageHeader untypeHeaderToken = tokenHeader.GetUntypedHeader(customHeader.Name, customHeader.HeaderKey);

            request.Headers.Add(untypeHeaderToken);
        }

        private void TraceMisauthenticatedCall(string host, string applicationName, string method)
        {
            // Only Warning mode logs the missing token; the request is still sent unchanged in
            // every mode.
            if (_serviceEndpointsSecurityContext.ServiceEndpointsAuthentication == ServiceEndpointsSecurityActivation.Warning)
            {
                var information = new StringBuilder();
                information.Append("[Securite des appels] Appel sans jeton alors que le endpoint n’est pas anonyme dans le contrat, vers l’adresse : \u202F");
                information.Append(host);
                information.Append(" pour l’application : \u202F");
                information.Append(applicationName);
                information.Append(" et la méthode : ");
                information.Append(method);
                Trace.WriteLine(information.ToString(), Diagnostics.TraceLevel.Error);
            }
        }

        private (string host, string applicationName, string method) GetMessageInfos(ref Message request)
        {
                lock (this.firstCallLock)
                {
                    // Both fields start as empty strings, so this branch runs once, when the first
                    // request arrives.
                    if (this._host.IsNullOrEmpty() && this._applicationName.IsNullOrEmpty())
                    {
                        var adressUrl = new Uri(_adressService);
                        this._host = adressUrl.Host;
                        // For an address whose path is /Billing_v2/Service.svc, Segments[1] is
                        // "Billing_v2/" and the part before the first underscore, "Billing",
                        // becomes the application name; without an underscore the trailing slash
                        // stays, as in "Billing/".
                        this._applicationName = adressUrl.Segments[1].Split('_')[0];
                    }
                }
            var methodName = TryToFindMethodName(request);
            return (this._host, this._applicationName, methodName);
        }

        private static string TryToFindMethodName(Message request)
        {
            var methodName = string.Empty;
            var action = request.Headers.Action;

            // For an action ending in "tempuri.org/IOrders/Get" the method name is "IOrders/Get";
            // an action in any other namespace yields an empty string.
            if (action.Contains("tempuri.org/"))
            {
                methodName = action.Split(new string[] { "tempuri.org/" }, StringSplitOptions.None)[1];
            }

            return methodName;
        }
    }
}
