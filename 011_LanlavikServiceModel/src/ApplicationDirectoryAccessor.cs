/*
 * Builds and caches one client for the application directory service, shared by the whole process
 * through Instance. The configuration name and type are read from the setup parameters on first
 * use unless they were set beforehand. GetApplicationDirectoryServiceFromAddress combines the two
 * into a ServiceProvider and requests the service from it. LocalApplicationDirectoryService keeps
 * the first non-null result. CanCommunicateWithApplicationDirectory triggers that creation and
 * reports whether it succeeded. Setting the name or type after a service has been cached does not
 * change the cached instance.
 */
using System;
using Lanlavik.ServiceModel.Activation.Configuration;
using Lanlavik.ServiceModel.ApplicationDirectory;

namespace Lanlavik.ServiceModel
{
    internal class ApplicationDirectoryAccessor
    {
        #region Singleton

        /// <summary>
        /// Assigned on the first read of Instance and never cleared afterwards.
        /// </summary>
        private static ApplicationDirectoryAccessor _instance;

        /// <summary>
        /// Private, so Instance is the only way to get an accessor.
        /// </summary>
        private ApplicationDirectoryAccessor()
        {
        }

        /// <summary>
        /// Singleton
        /// </summary>
        internal static ApplicationDirectoryAccessor Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ApplicationDirectoryAccessor();
                return _instance;
            }
        }

        #endregion

        #region Cache (memory and database cache)

        internal string ApplicationDirectoryConfigurationName
        {
            get
            {
                // A null or empty value is replaced by the setup parameter on the next read. This
                // includes an empty string assigned through the setter, so that value never
                // sticks.
                if(string.IsNullOrEmpty(_applicationDirectoryConfigurationName))
                {
                    _applicationDirectoryConfigurationName = Lanlavik.Configuration.SetupParameters.Default.Service.ApplicationDirectoryConfigurationName;
                }

                return _applicationDirectoryConfigurationName;
            }

            set
            {
                _applicationDirectoryConfigurationName = value;
            }
        }

        internal string ApplicationDirectoryConfigurationType
        {
            get
            {
                // Follows the same fallback as the name. The resulting text is later parsed,
                // ignoring case, as the name of a ConfigurationType member.
                if (string.IsNullOrEmpty(_applicationDirectoryConfigurationType))
                {
                    _applicationDirectoryConfigurationType = Lanlavik.Configuration.SetupParameters.Default.Service.ApplicationDirectoryConfigurationType;
                }

                return _applicationDirectoryConfigurationType;
            }

            set
            {
                _applicationDirectoryConfigurationType = value;
            }
        }

        private string _applicationDirectoryConfigurationName;
        private string _applicationDirectoryConfigurationType;

        internal IApplicationDirectoryServiceV1 LocalApplicationDirectoryService
        {
            get
            {
                // A null result is not remembered, so each later read tries again until a service
                // is obtained. Passing a null address skips the management events and
                // LoadDefaultConfig.
                if (_localApplicationDirectoryService == null)
                    _localApplicationDirectoryService = GetApplicationDirectoryServiceFromAddress<IApplicationDirectoryServiceV1>(null);
            
                return _localApplicationDirectoryService;
            }
        }

        IApplicationDirectoryServiceV1 _localApplicationDirectoryService = null;

        internal bool CanCommunicateWithApplicationDirectory()
        {
            // Reading the property here can build the service as a side effect.
            return LocalApplicationDirectoryService != null;
        }

        private static TService GetApplicationDirectoryServiceFromAddress<TService>(string applicationDirectoryEndPointAddress)
            where TService : IApplicationDirectoryService
        {
            // Stays null for the interface type used here when the name or type is missing.
            // CanCommunicateWithApplicationDirectory then reports false.
            TService serviceGetted = default(TService);
            // The values are read through Instance because the method is static. Both must be
            // non-empty, or no ServiceProvider is built.
            if (!string.IsNullOrEmpty(ApplicationDirectoryAccessor.Instance.ApplicationDirectoryConfigurationName)
                && !string.IsNullOrEmpty(ApplicationDirectoryAccessor.Instance.ApplicationDirectoryConfigurationType))
            {
                // Enum.Parse ignores case but throws ArgumentException when the text matches no
                // ConfigurationType member. A mistyped setup value therefore ends in an exception
                // rather than a null result.
                ServiceProvider client = new ServiceProvider(ApplicationDirectoryAccessor.Instance.ApplicationDirectoryConfigurationName
                                                    , (Configuration.ConfigurationType)Enum.Parse(typeof(Configuration.ConfigurationType), ApplicationDirectoryAccessor.Instance.ApplicationDirectoryConfigurationType, true)
                                                    , new ClientContextBase());
                // Only a non-null address registers management events and loads the default
                // configuration.
                if (applicationDirectoryEndPointAddress != null)
                {                                        
                    var serviceProviderManagementEvents = ServiceApplicationDependencyInjector.GetServiceProviderManagementEvents(applicationDirectoryEndPointAddress);
                    if (serviceProviderManagementEvents != null)
                    {
                        client.RegisterManagementEvents(serviceProviderManagementEvents);
                    }
                    else
                    {
                        //Event management didn't exist
                    }
                    // Runs whether or not events were found, after any registration.
                    client.LoadDefaultConfig();
                }               
                serviceGetted = client.GetService<TService>();
            }
            return serviceGetted;
        }
        #endregion
    }
}
