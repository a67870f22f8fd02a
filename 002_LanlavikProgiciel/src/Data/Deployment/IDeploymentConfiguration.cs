using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.Data.Deployment
{
    /// <summary>
    /// Deployment configuration.
    /// </summary>
    internal interface IDeploymentConfiguration
    {
        /// <summary>
        /// Gets the hosting type.
        /// </summary>
        HostingType HostingType { get; }
    }
}
