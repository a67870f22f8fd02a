/*
 * Loads contract and service assemblies from the given files and bin path and groups them by
 * string key and protocol type. It also tells whether an assembly came from a temporary load
 * context.
 */
using System.Collections.Generic;
using System.Reflection;
using Lanlavik.ServiceModel.Configuration.Internal;

namespace Lanlavik.ServiceModel.Configuration
{
    internal interface IContractsAndServicesAssembliesLoader
    {
        Dictionary<string, Dictionary<ProtocolType, IEnumerable<Assembly>>> LoadAssemblies(ContractsAndServicesExplorer explorer, IEnumerable<string> assemblyFilesToScan, string binPath);
        bool IsAssemblyLoadedInTemporaryContext(Assembly assembly);
    }
}
