/*
 * Decides whether a service operation call may proceed under the JWT mode from the endpoint
 * security context, and keeps the token of calls it lets through. CheckAuthorization returns at
 * once for Disabled or for operations marked AnonymousAccessAttribute. Otherwise it validates the
 * token and sends failures to HandleAuthenticationError, which throws or only traces depending on
 * the mode, then passes any non-empty token to StoreToken. TraceUnauthenticateCall resolves an
 * operation by name on a contract type and traces a warning unless it is anonymous.
 */
namespace Lanlavik.ServiceModel.Security
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Net;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using System.Text;

    using Lanlavik.Diagnostics;
    using Lanlavik.IdentityModel;
    using Lanlavik.Security;
    using Lanlavik.ServiceModel;

    /// <summary>Allow to check authentication of requests in a service context.</summary>
    internal class ServiceAuthenticationChecker
    {
        #region Fields

        /// <summary>
        /// The mode is read from this context at each use: once in CheckAuthorization and again in
        /// HandleAuthenticationError.
        /// </summary>
        private readonly IServiceEndpointsSecurityContext _serviceEndpointsSecurityContext = new ServiceEndpointsSecurityContext();

        /// <summary>
        /// StoreToken writes here once for each authentication info provider that yields a tenant
        /// scheme.
        /// </summary>
        private readonly TokensContext _tokenRepository;

        #endregion

        #region Constructors and Destructors

        /// <summary>Creates the checker with the repository where tokens are stored.</summary>
        internal ServiceAuthenticationChecker(TokensContext tokenRepository)
        {
            _tokenRepository = tokenRepository;
        }

        #endregion

        #region Methods

        /// <summary>Check authorization for a call.</summary>
        internal void CheckAuthorization(MethodInfo methodInfo, string accessToken)
        {
            // Parameters verification.
            if (methodInfo == null)
            {
                throw new ArgumentNullException("methodInfo");
            }

            // JWT Authorization ?
            ServiceEndpointsSecurityActivation serviceEndpointsAuthentication = _serviceEndpointsSecurityContext.ServiceEndpointsAuthentication;
            // Only Disabled short-circuits here. Warning, ActivatedByToken and any other value go
            // on to the anonymous and token checks.
            if (serviceEndpointsAuthentication == ServiceEndpointsSecurityActivation.Disabled)
            {
                return;
            }

            // Call is anonymous ?
            if (IsAnonymous(methodInfo))
            {
                return;
            }

            // The LanlavikAuthenticationException raised for ActivatedByToken is not a
            // MessageHeaderException, so it leaves this method instead of being caught below.
            try
            {
                // Check token validity.
                Trace.WriteLine("ServiceAuthenticationChecker : Demande de validation du jeton.", TraceLevel.Debug);
                // In Warning mode the error handler only traces, so execution goes on and an
                // invalid token is still stored below, when there is one.
                if (!JsonWebTokenHelper.IsTokenValid(accessToken))
                {
                    // Invalid token !
                    HandleAuthenticationError(methodInfo);
                }

                // Store query identity with its method.
                if (!string.IsNullOrEmpty(accessToken))
                {
                    // This is reached only when validation passed or was downgraded to a trace.
                    // With ActivatedByToken, an invalid token has already thrown above.
                    StoreToken(accessToken);
                }

            }
            catch (MessageHeaderException)
            {
                // A MessageHeaderException from validation or storing is treated like an invalid
                // token, so in Warning mode the call proceeds after a trace.
                HandleAuthenticationError(methodInfo);
            }
        }

        private static bool IsAnonymous(MethodInfo methodInfo)
        {
            foreach (System.Attribute attribute in methodInfo.GetCustomAttributes())
            {
                // The type comparison is exact, so an attribute class derived from
                // AnonymousAccessAttribute does not make a method anonymous.
                if (attribute.GetType() == typeof(AnonymousAccessAttribute))
                {
                    return true;
                }
            }

            return false;
        }

        private void StoreToken(string token)
        {

            foreach (IAuthenticationInfoProvider authenticationInfo in GlobalAuthenticationInfoProvidersCollection.Instance.InfoProviders)
            {
                // Each provider is asked with an empty string and the current service context, and
                // one returning the default TenantScheme is skipped. If two providers both return
                // a scheme, the token is saved twice, once per scheme.
                TenantScheme tenantScheme = authenticationInfo.GetTenantScheme(string.Empty, ServiceContextBase.Current);
                if (tenantScheme != default(TenantScheme))
                {
                    _tokenRepository.SaveTokens(token, string.Empty, tenantScheme);
                }
            }
        }

        /// <summary>
        /// In ActivatedByToken mode, and in any mode value not listed, the call is rejected with an
        /// exception; Disabled is a no-op.
        /// </summary>
        private void HandleAuthenticationError(MethodInfo methodInfo)
        {
            switch (_serviceEndpointsSecurityContext.ServiceEndpointsAuthentication)
            {
                // No checking
                case ServiceEndpointsSecurityActivation.Disabled:
                    break;

                // Log trace
                case ServiceEndpointsSecurityActivation.Warning:
                    TraceMisauthenticatedCall(methodInfo);
                    break;

                // Exception
                case ServiceEndpointsSecurityActivation.ActivatedByToken:
                default:
                    throw new LanlavikAuthenticationException("Une authentification est requise pour se connecter à ce service.");
            }
        }

        /// <summary>
        /// Used both by Warning-mode failures and by TraceUnauthenticateCall. It always writes at
        /// Warning level, whatever the current mode.
        /// </summary>
        private static void TraceMisauthenticatedCall(MethodInfo methodInfo)
        {
            StringBuilder message = new StringBuilder();
            message.Append("[Securite des appels] L’opération ");
            message.Append(methodInfo.Name);
            message.Append(" de la classe ");
            message.Append(methodInfo.DeclaringType);
            message.Append(" est déclarée authentifiée, mais aucun jeton n’a été trouvé.");
            Trace.WriteLine(message.ToString(), TraceLevel.Warning);
        }

        /// <summary>Trace a call without any authentication token.</summary>
        /// <param name="contractType">The contract type.</param>
        /// <param name="methodName">The method name.</param>
        /// <param name="parameters">The parameters.</param>
        internal static void TraceUnauthenticateCall(Type contractType, string methodName, object[] parameters)
        {
            MethodInfo methodInfo = null;
            // The WCF contract description supplies the operations. A null description leaves
            // methodInfo null and ends in the ArgumentException below.
            ContractDescription contractDescription = ContractDescription.GetContract(contractType);

            if(contractDescription != null)
            {
                // The name match is ordinal and case-sensitive, and only the first matching
                // operation is used.
                OperationDescription operationDescription = contractDescription.Operations.FirstOrDefault(description => string.Equals(description.Name, methodName, StringComparison.Ordinal));
                if (null != operationDescription)
                {
                    // SyncMethod is read by reflection. If the property is not found, or the
                    // operation has no synchronous method, methodInfo stays null and the method is
                    // reported as missing.
                    PropertyInfo method = typeof(OperationDescription).GetProperty("SyncMethod");
                    if (method != null)
                    {
                        methodInfo = method.GetValue(operationDescription) as MethodInfo;
                    }
                }
            }

            // Check validity.
            if (methodInfo != null)
            {
                // No access on parameter type ?
                ParameterInfo[] parameterInfoArray = methodInfo.GetParameters();
                // Only the count is compared, not the types. For example, a two-parameter
                // operation given three values throws, while two values of any type pass.
                if (parameterInfoArray.Length != parameters.Length)
                {
                    throw new ArgumentException("The number of parameters in the method "
                        + methodName
                        + " is different from the number of items in the argument parameters !", "parameters");
                }

                // Deals with Jwt authentication.
                if (!IsAnonymous(methodInfo))
                {
                    // No mode check is made here, so this traces even when endpoint security is
                    // Disabled.
                    TraceMisauthenticatedCall(methodInfo);
                }
            }
            else
            {
                // Reached when the contract has no description, no operation with that name, or no
                // readable synchronous method.
                throw new ArgumentException("The method "
                    + methodName
                    + " does not exist or is not public on the type "
                    + contractType.Name
                    + " !", "methodName");
            }
        }
        #endregion
    }
}
