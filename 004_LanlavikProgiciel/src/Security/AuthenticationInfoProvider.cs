using Lanlavik.ServiceModel.Security;
using Lanlavik.ServiceModel;

namespace Lanlavik.Progiciel.Security
{
    /// <summary>
    /// Provides authentication information for the context service.
    /// </summary>
    public class AuthenticationInfoProvider : IAuthenticationInfoProvider
    {
        #region IAuthenticationInfoProvider Members

        /// <summary>
        /// An implementation of authentication header could be used to authenticate a request between a client
        /// and a context service.
        /// Never implements it because the authentication header on context service is required.
        /// See <see cref="Lanlavik.ServiceModel.Security.AuthenticationHeader"/> for more informations.
        /// </summary>
        /// <param name="applicationName">The application name.</param>
        /// <param name="method">Current method that will be called.</param>
        /// <param name="clientContext">Current client context.</param>
        /// <returns>Always returns <value>null</value>.</returns>
        public CustomHeader GetAuthenticationHeader(string applicationName, string method, Lanlavik.ServiceModel.ClientContextBase clientContext)
        {
            // No header is ever produced here, so callers must treat a null return as "send the
            // call without an authentication header".
            return null;
        }

        /// <summary>
        /// Returns the tenant scheme from the specified client context.
        /// </summary>
        /// <param name="applicationName">The application name.</param>
        /// <param name="clientContext">Current client context.</param>
        /// <returns>An instance of <see cref="TenantScheme"/>.</returns>
        public TenantScheme GetTenantScheme(string applicationName, ClientContextBase clientContext)
        {
            // Only the progiciel client context carries an authenticated user, so any other
            // context type gets an empty tenant scheme.
            var progicielClientContext = clientContext as Lanlavik.Progiciel.ServiceModel.ClientContext;

            if (progicielClientContext == null)
                return default(TenantScheme);

            // Each missing property becomes null, so a context without a domain still yields a
            // scheme with a null domain id. DomainId is converted with ToString because it is not
            // stored as a string.
            return (TenantScheme)(
                clientContext.Properties.TryGetValue("Radical", out var applicationRadical) ? (string)applicationRadical : null,
                clientContext.Properties.TryGetValue("DomainId", out var domainId) ? domainId.ToString() : null,
                clientContext.Properties.TryGetValue("DataSetLabel", out var dataSetLabel) ? (string)dataSetLabel : null,
                progicielClientContext.AuthenticatedUser?.Login);
        }

        /// <summary>
        /// Returns the tenant scheme from the specified service context.
        /// </summary>
        /// <param name="applicationName">The application name.</param>
        /// <param name="serviceContext">Current service context.</param>
        /// <returns>An instance of <see cref="TenantScheme"/>.</returns>
        public TenantScheme GetTenantScheme(string applicationName, ServiceContextBase serviceContext)
        {
            // Unlike the client overload, a null service context throws here instead of producing
            // an empty scheme.
            Requires.NotNull(serviceContext, nameof(serviceContext));
            // The user name comes from the "UserName" property, whereas the client overload takes
            // the login of the authenticated user.
            return (TenantScheme)(
                serviceContext.Properties.TryGetValue("Radical", out var applicationRadical) ? (string)applicationRadical : null,
                serviceContext.Properties.TryGetValue("DomainId", out var domainId) ? domainId.ToString() : null,
                serviceContext.Properties.TryGetValue("DataSetLabel", out var dataSetLabel) ? (string)dataSetLabel : null,
                serviceContext.Properties.TryGetValue("UserName", out var userName) ? (string)userName : null);
        }

        #endregion
    }
}
