/*
 * Decides, for each service operation, whether a call must carry a valid access token, and acts on
 * the answer. CheckAuthorization reads the endpoint security mode from a context object created
 * with the instance. It lets methods marked with AnonymousAccessAttribute through, validates the
 * token, and on success saves it through the injected TokensContext. Failures go to
 * HandleAuthenticationError, where the mode decides between tracing only and throwing.
 * TraceUnauthenticateCall is a separate static path that maps a contract type and an operation
 * name back to a method so the call can be traced.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using Lanlavik.Diagnostics;
using Lanlavik.Security;

namespace Lanlavik.ServiceModel.Security
{
    /// <summary>
    ///     ServiceAuthenticationChecker
    /// </summary>
    internal class ServiceAuthenticationChecker
    {
        #region Fields

        /// <summary>
        ///     The token repository
        /// </summary>
        private readonly TokensContext _tokenRepository;

        /// <summary>
        /// Created with each checker. Both the early return in CheckAuthorization and
        /// HandleAuthenticationError read its mode.
        /// </summary>
        private readonly IServiceEndpointsSecurityContext _serviceEndpointsSecurityContext = new ServiceEndpointsSecurityContext();
        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ServiceAuthenticationChecker" /> class
        /// </summary>
        /// <param name="tokenRepository">The token repository.</param>
        internal ServiceAuthenticationChecker(TokensContext tokenRepository)
        {
            _tokenRepository = tokenRepository;
        }

        #endregion

        /// <summary>
        /// Returns normally when the call may proceed. It throws LanlavikAuthenticationException
        /// only when the token is invalid or the header is missing and the mode is ActivatedByToken
        /// or an unlisted value. In Enabled mode a bad token is only traced, and the call goes on.
        /// </summary>
        internal void CheckAuthorization(MethodInfo methodInfo, string accessToken)
        {
            if (methodInfo == null)
            {
                throw new ArgumentNullException(nameof(methodInfo));
            }

            // we are desactivated
            if (_serviceEndpointsSecurityContext.ServiceEndpointsAuthentication == ServiceEndpointsSecurityActivation.Disabled)
            {
                return;
            }

            // Anonymous operations pass before any token check, so a missing header never reaches
            // them.
            if (IsAnonymous(methodInfo))
            {
                return;
            }

            try
            {
                Trace.WriteLine("ServiceAuthenticationChecker : Demande de validation du jeton", TraceLevel.Information);

                if (!IdentityModel.JsonWebTokenHelper.IsTokenValid(accessToken))
                {
                    HandleAuthenticationError(methodInfo);
                    // Returns without storing, so an invalid token is not saved even when the
                    // error handling only traces.
                    return;
                }

                StoreToken(accessToken);
            }
            catch (MessageHeaderException) // request without header
            {
                // A missing message header follows the same mode rules as an invalid token.
                HandleAuthenticationError(methodInfo);
            }
        }

        /// <summary>
        ///     Determines whether the specified method information is anonymous.
        /// </summary>
        /// <param name="methodInfo">The method information.</param>
        /// <returns><c>true</c> if the specified method information is anonymous; otherwise, <c>false</c></returns>
        private static bool IsAnonymous(MethodInfo methodInfo)
        {
            // Compares exact types, so an attribute deriving from AnonymousAccessAttribute does
            // not count as anonymous.
            return methodInfo.GetCustomAttributes().Any(attr => attr.GetType() == typeof(AnonymousAccessAttribute));
        }

        private void StoreToken(string token)
        {
            // The token is saved once for every provider that returns a non-default tenant scheme.
            // If no provider returns one, nothing is stored and no error is raised.
            foreach (var infoProvider in GlobalAuthenticationInfoProvidersCollection.Instance.InfoProviders)
            {
                var tenantScheme = infoProvider.GetTenantScheme("", ServiceContextBase.Current);

                if (tenantScheme != default(TenantScheme))
                {
                    _tokenRepository.SaveTokens(token, string.Empty, tenantScheme);
                }
            }
        }

        /// <summary>
        ///     Handles the authentication error.
        /// </summary>
        /// <exception cref="LanlavikAuthenticationException">Une authentification est requise pour se connecter à ce service.</exception>
        private void HandleAuthenticationError(MethodInfo methodInfo)
        {
            switch (_serviceEndpointsSecurityContext.ServiceEndpointsAuthentication)
            {
                case ServiceEndpointsSecurityActivation.Disabled:
                    break;
                case ServiceEndpointsSecurityActivation.Enabled:
                    TraceMisauthenticatedCall(methodInfo);
                    break;
                // ActivatedByToken and any unlisted value fall through to the throw, so only
                // Disabled and Enabled let the caller continue.
                case ServiceEndpointsSecurityActivation.ActivatedByToken:
                default:
                    throw new LanlavikAuthenticationException("Une authentification est requise pour se connecter à ce service.");
            }
        }

        private static void TraceMisauthenticatedCall(MethodInfo methodInfo)
        {
            var message = new StringBuilder();
            message.Append("[Securite des appels] L’opération ");
            message.Append(methodInfo.Name);
            message.Append(" de la classe ");
            message.Append(methodInfo.DeclaringType);
            message.Append(" est déclarée authentifiée, mais aucun jeton n’a été trouvé.");
            Trace.WriteLine(message.ToString(), TraceLevel.Error);
        }

        /// <summary>
        /// Resolves the method through the WCF contract description: first the operation whose name
        /// matches ordinally, then its SyncMethod, read by reflection. An unknown name, or an
        /// operation without a SyncMethod value, throws ArgumentException. parameters must not be
        /// null and must match the method's parameter count; for example, a two-parameter method
        /// given three arguments throws. Only non-anonymous methods are traced.
        /// </summary>
        internal static void TraceUnauthenticateCall(Type contractType, string methodName, object[] parameters)
        {
            MethodInfo methodInfo = null;
            var description = System.ServiceModel.Description.ContractDescription.GetContract(contractType);

            if (description != null)
            {
                var operationDescription = description.Operations.FirstOrDefault(description1 => string.Equals(description1.Name, methodName, StringComparison.Ordinal));
                if (operationDescription != null)
                {
                    var syncMethodProperty = typeof(System.ServiceModel.Description.OperationDescription).GetProperty("SyncMethod");
                    if (syncMethodProperty != null)
                    {
                        methodInfo = syncMethodProperty.GetValue(operationDescription) as MethodInfo;
                    }
                }
            }

            if (methodInfo != null)
            {
                var methodParameters = methodInfo.GetParameters();

                if (methodParameters.Length != parameters.Length)
                {
                    throw new ArgumentException("The number of parameters in the method "
                                                + methodName
                                                + " is different from the number of items in the argument parameters !", nameof(parameters));
                }

                if (!IsAnonymous(methodInfo))
                {
                    TraceMisauthenticatedCall(methodInfo);
                }
            }
            else
            {
                throw new ArgumentException("The method "
                                            + methodName
                                            + " does not exist or is not public on the type "
                                            + contractType.Name
                                            + " !", nameof(methodName));
            }
        }
    }
}
