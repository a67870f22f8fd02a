using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.ServiceModel
{
    /// <summary>
    /// Parameters of checks to make after the opening of the new domain's context.
    /// </summary>
    public class OnAuthenticationChecksStrategyParameters : IOnAuthenticationChecksStrategyParameters
    {
        /// <summary>
        /// Always return <value>true</value> by default.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <param name="br">The result to filled with some informations.</param>
        /// <returns><value>true</value> if the domain is initialized.</returns>
        public virtual bool IsApplicationDomainInitialized(int domainId, out BusinessResult br)
        {
            // By default every domain counts as initialized, and the result is empty.
            br = new BusinessResult();
            return true;
        }

        /// <summary>
        /// Active maintenance is always checked unless a subclass overrides this.
        /// </summary>
        internal virtual bool CheckActiveMaintenanceAfterAuthentication() => true;

        bool IOnAuthenticationChecksStrategyParameters.CheckActiveMaintenanceAfterAuthentication() => CheckActiveMaintenanceAfterAuthentication();

        /// <summary>
        /// Acts as a Aspect Oriented Programming sort of stuff.
        /// To avoid nasty behaviors such as terribly long sessions which may last forever,
        /// you should override this function for checking the validity of the session.
        /// </summary>
        public virtual bool AfterAuthentication(User authenticatedUser, out BusinessResult br)
        {
            // The default accepts every authenticated user. Overrides decide whether the session
            // is still valid and report why through br.
            br = new BusinessResult();
            return true; // default implementation
        }
    }
}
