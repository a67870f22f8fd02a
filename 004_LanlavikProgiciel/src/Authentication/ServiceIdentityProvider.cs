/*
 * Exposes the caller's client id and user id from the current service context as an identity, read
 * again on each property access.
 */
using Lanlavik.Progiciel.Data.Authentication;
using Lanlavik.Progiciel.ServiceModel;

namespace Lanlavik.Progiciel.Authentication
{
    internal class ServiceIdentityProvider : IIdentity
    {
        #region IIdentity implementation methods
        public string ClientId { get { return ServiceContext.Current.ClientId; } }
        public string UserLogin { get { return ServiceContext.Current.UserId; } }
        #endregion IIdentity implementation methods
    }
}
