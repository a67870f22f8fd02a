/*
 * Holds one deployment configuration: its name, its configuration type parsed from text, its
 * deployment groups keyed by name, and a flag that makes services persistent.
 */
using System;

namespace Lanlavik.ServiceModel.Configuration
{
    class DeploymentConfiguration
    {
        string _name = string.Empty;
        ConfigurationType _configurationType;
        DeploymentGroupDictionary _deploymentGroupCollection = new DeploymentGroupDictionary();
        bool _forcePersistentServices;

         internal string Name { get { return _name; } set { _name = value; } }
        internal ConfigurationType ConfigurationType { get { return _configurationType; } set { _configurationType = value; } }
        internal DeploymentGroupDictionary DeploymentGroupCollection { get { return _deploymentGroupCollection; } set { _deploymentGroupCollection = value; } }
        internal bool ForcePersistentServices { get { return _forcePersistentServices; } set { _forcePersistentServices = value; } }

        internal DeploymentConfiguration(string name, string configurationType)
        {
            _name = name;
            // Enum.Parse is case-sensitive in this form; an unknown name throws ArgumentException
            // and a null string throws ArgumentNullException.
            _configurationType = (ConfigurationType)Enum.Parse(typeof(ConfigurationType), configurationType);
        }

  	}
}
