/*
 * Holds the path to a contracts assembly. ProxyAssembly returns null here unless a subclass
 * overrides it.
 */
using System.Reflection;
using Lanlavik.ServiceModel.Runtime.Proxies;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
    internal class ContractsAssembly
    {
        private readonly string _assemblyPath;
        public string AssemblyPath => _assemblyPath;

        public ContractsAssembly(string assemblyPath)
        {
            _assemblyPath = assemblyPath;
        }

        public virtual Assembly ProxyAssembly { get; }
    }
}
