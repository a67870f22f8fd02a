/*
 * Holds the process-wide IServiceResolver. The static constructor installs a
 * ServiceResolverByDeploymentConfiguration as the default, and RegisterServiceResolver, callable
 * only inside this assembly, replaces it for every later reader of Instance.
 */
namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    /// <summary>
    /// [LanlavikFramework] Résolveur de Service
    /// </summary>
    public static class ServiceResolver
    {
        static ServiceResolver()
        {
            RegisterServiceResolver(new ServiceResolverByDeploymentConfiguration());
        }

        static IServiceResolver _instance;
        /// <summary>
        /// [LanlavikFramework] Instance du résolveur de service
        /// </summary>
        public static IServiceResolver Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        internal static void RegisterServiceResolver(IServiceResolver serviceResolver)
        {
            Instance = serviceResolver;
        }
    }
}
