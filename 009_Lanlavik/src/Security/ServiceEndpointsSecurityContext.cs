using System;
using Lanlavik.Configuration;

namespace Lanlavik.Security
{
    /// <summary>
    /// How the service endpoints require an authentication token.
    /// </summary>
    public enum ServiceEndpointsSecurityActivation
    {
        /// <summary>No token is asked for.</summary>
        Disabled = 0,

        /// <summary>A call without a valid token is traced, and served.</summary>
        Warning = 1,

        /// <summary>A call without a valid token is refused.</summary>
        ActivatedByToken = 2,

        /// <summary>As ActivatedByToken, the client taking the token of its context when it has none of its own.</summary>
        Implicit = 3,
    }

    public interface IServiceEndpointsSecurityContext
    {
        ServiceEndpointsSecurityActivation ServiceEndpointsAuthentication { get; }
    }

    /// <summary>
    /// The endpoint security of the setup parameters: the key ServiceEndpointsAuthentication of the Service part,
    /// else of the Client part (a name of ServiceEndpointsSecurityActivation); Disabled when it is not set.
    /// </summary>
    public class ServiceEndpointsSecurityContext : IServiceEndpointsSecurityContext
    {
        public ServiceEndpointsSecurityActivation ServiceEndpointsAuthentication
        {
            get
            {
                SetupParameters parameters = SetupParameters.Default;
                string value = parameters.Service["ServiceEndpointsAuthentication"] as string ?? parameters.Client["ServiceEndpointsAuthentication"] as string;
                ServiceEndpointsSecurityActivation activation;
                return Enum.TryParse(value, true, out activation) ? activation : ServiceEndpointsSecurityActivation.Disabled;
            }
        }
    }
}
