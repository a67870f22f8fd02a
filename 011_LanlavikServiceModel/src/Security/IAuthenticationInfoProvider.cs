/*
 * For an application name, gives the tenant scheme from either a client or a service context, and
 * an authentication header for a method.
 */
namespace Lanlavik.ServiceModel.Security
{
    public interface IAuthenticationInfoProvider
    {
        TenantScheme GetTenantScheme(string applicationName, ClientContextBase clientContext);

        TenantScheme GetTenantScheme(string applicationName, ServiceContextBase serviceContext);

        CustomHeader GetAuthenticationHeader(string applicationName, string method, ClientContextBase clientContext);
    }
}
