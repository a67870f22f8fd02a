/*
 * Public collection of installed client configurations, each pairing a configuration name with its
 * ConfigurationType; the collection adds nothing to Collection<T>.
 */
using System.Collections.ObjectModel;

namespace Lanlavik.ServiceModel.Configuration
{
   public class InstalledClientConfigurationsCollection : Collection<InstalledClientConfiguration>
    {
        public InstalledClientConfigurationsCollection()
        {

        }
    }
   public class InstalledClientConfiguration
   {
        public string ConfigurationName { get; set; }

        public ConfigurationType ConfigurationType { get; set; }
   }
}
