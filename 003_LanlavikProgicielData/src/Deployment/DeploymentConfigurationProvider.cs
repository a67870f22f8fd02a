/*
 * Supplies the deployment hosting type, read from the service setup parameters by converting that
 * value's name into the HostingType enum.
 */
using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.Data.Deployment
{
    internal class DeploymentConfigurationProvider : IDeploymentConfiguration
    {
        private HostingType? _hostingType;

        public HostingType HostingType
        {
            get
            {
                // Parsed on first access and cached for the lifetime of this instance.
                if (!_hostingType.HasValue)
                {
                    _hostingType = ParseHostingType();
                }

                return _hostingType.Value;
            }
        }

        private static HostingType ParseHostingType()
        {
            return EnumHelper.GetValueOfEnum<HostingType>(SetupParameters.Default.Service.HostingType.ToString());
        }
    }
}
