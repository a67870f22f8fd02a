/*
 * Checks authentication on incoming WCF requests on the server side and keeps the caller's token
 * for the rest of the request. Each request first receives a fresh token context; the request is
 * then let through without a check when security is disabled, when its action is empty, or when
 * its action is marked anonymous. Otherwise the Bearer header is read and validated, then saved
 * under every tenant scheme the global providers resolve. A missing or invalid token is only
 * logged in Warning mode and rejected with an exception in any other non-disabled mode. The tokens
 * are cleared again just before the reply is sent.
 */
using Lanlavik.Diagnostics;
using Lanlavik.IdentityModel;
using Lanlavik.ServiceModel.Security;
using Lanlavik.Security;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Text;
using Lanlavik.ServiceModel;

namespace Lanlavik.ServiceModel.Dispatcher
{
    /// <summary>
    /// Handle connection on server side regarding authentification used a presence of token on header
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Cette classe est contrainte par l'héritage")]
    public class AuthentificationServerMessageDispatcher : IDispatchMessageInspector, IAuthentificationInspector
    {
        /// <summary>
        /// Actions exempted from the token check; they are matched exactly against
        /// request.Headers.Action.
        /// </summary>
        private readonly ConcurrentBag<string> _anonymousOperations = new ConcurrentBag<string>();

        private readonly IServiceEndpointsSecurityContext _serviceEndpointsSecurityContext;

        /// <summary>
        /// Holds the token context the service code reads during the call; it is replaced on each
        /// request and cleared before each reply.
        /// </summary>
        private readonly ITokensContextAccessor _tokenRepositoryAccessor;


        /// <summary>
        /// Return en instance of AuthentificationServerMessageDispatcher
        /// </summary>
        public AuthentificationServerMessageDispatcher(IServiceEndpointsSecurityContext serviceEndpointsSecurityContext, ITokensContextAccessor tokenRepositoryAccessor)
        {
            _serviceEndpointsSecurityContext = serviceEndpointsSecurityContext;
            _tokenRepositoryAccessor = tokenRepositoryAccessor;
        }

        /// <summary>
        /// Ajoute une opération comme anonyme (pas de jeton dans l'entête)
        /// </summary>
        public void AddAnonymous(string operation)
        {
            if (_anonymousOperations.Contains(operation) == false)
            {
                _anonymousOperations.Add(operation);
            }
        }

        /// <summary>
        /// After receive request from client
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            // On vérifie que les paramètres ne sont pas nuls
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            // The channel is not used here, and Mono passes none to message inspectors, so it is
            // not required.
            if (instanceContext == null)
            {
                throw new ArgumentNullException("instanceContext");
            }

            Trace.WriteLine("AuthentificationServerMessageDispatcher :\u202FOpération =\u202F" + request.Headers.Action, Diagnostics.TraceLevel.Verbose);

            // Set before any early return, so even disabled or anonymous calls start with an empty
            // context and never see tokens stored by an earlier request.
            _tokenRepositoryAccessor.TokensContext = new TokensContext();

            if (_serviceEndpointsSecurityContext.ServiceEndpointsAuthentication == ServiceEndpointsSecurityActivation.Disabled)
            {
                return null;
            }

            // An empty action cannot be matched to an operation contract, so it is let through
            // like an anonymous one.
            if (string.IsNullOrEmpty(request.Headers.Action) || _anonymousOperations.Contains(request.Headers.Action))
            {
                return null;
            }
            try
            {
                CheckAccessToken(request);
            }
            catch (MessageHeaderException)
            {
                // WCF's GetHeader throws MessageHeaderException when the Bearer header is absent,
                // so a missing token and an invalid one are handled the same way.
                HandleAuthenticationError(request);
            }

            return null;
        }


        internal void CheckAccessToken(Message request)
        {
            Trace.WriteLine("AuthentificationServerMessageDispatcher :\u202FExtraction du jeton.", Diagnostics.TraceLevel.Verbose);
            string token = request.Headers.GetHeader<string>("Bearer", "Authorization");

            // An invalid token goes through the same mode-dependent handling and is never stored.
            if (!JsonWebTokenHelper.IsTokenValid(token))
            {
                HandleAuthenticationError(request);
                return;
            }

            Trace.WriteLine("AuthentificationServerMessageDispatcher :\u202FDemande de stockage du jeton.", Diagnostics.TraceLevel.Verbose);
            StoreToken(token);
        }

        private void StoreToken(string token)
        {
            // Every global provider that resolves a non-default tenant scheme stores the token, so
            // the same token can be saved under several schemes.
            foreach (var authProvider in GlobalAuthenticationInfoProvidersCollection.Instance.InfoProviders)
            {
                // No application name is available on the server side, so the scheme is resolved
                // from the current service context alone.
                var tenantScheme = authProvider.GetTenantScheme(string.Empty, ServiceContextBase.Current);
                if (tenantScheme != default(TenantScheme))
                {
                    Lanlavik.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "AuthentificationServerMessageDispatcher :\u202FStockage du jeton. Tenant utilisé : {0}, {1}, {2}, {3}", tenantScheme.ApplicationName, tenantScheme.DomainId, tenantScheme.DomainComplement, tenantScheme.UserIdentifier), Lanlavik.Diagnostics.TraceLevel.Verbose);
                    _tokenRepositoryAccessor.TokensContext.SaveTokens(token, String.Empty, tenantScheme);
                }
            }
        }

        private void HandleAuthenticationError(Message request)
        {
            // Disabled does nothing, Warning only traces, and every other mode throws
            // LanlavikAuthenticationException, which rejects the call.
            switch (_serviceEndpointsSecurityContext.ServiceEndpointsAuthentication)
            {
                // AfterReceiveRequest returns before reaching here when the mode is Disabled; this
                // case covers CheckAccessToken being called directly.
                case ServiceEndpointsSecurityActivation.Disabled:
                    break;
                case ServiceEndpointsSecurityActivation.Warning:
                    TraceMisauthenticatedCall(request);
                    break;
                default:
                    throw new LanlavikAuthenticationException("Une authentification est requise pour se connecter à ce service.");
            }
        }

        private static void TraceMisauthenticatedCall(Message request)
        {
            var information = new StringBuilder();
            information.Append("[Securite des appels] L’opération ");
            information.Append(request.Headers.Action);
            information.Append(" définie sur le point d’accès ");
            // The endpoint path in the log is taken from the message's Via address.
            information.Append(request.Properties.Via.AbsolutePath);
            information.Append(" est déclarée authentifiée, mais aucun jeton n’a été trouvé.");
            Trace.WriteLine(information.ToString(), Diagnostics.TraceLevel.Error);
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // The context can still be null if no request has set it, hence the check; clearing it
            // keeps one request's tokens from outliving its reply.
            if(_tokenRepositoryAccessor.TokensContext != null)
            {
                _tokenRepositoryAccessor.TokensContext.ClearAll();
            }
        }
    }
}
