using System.Reflection;

namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    /// <summary>
    /// Compilateur de Proxy
    /// </summary>
    public class ProxyCompiler
    {
        /// <summary>
        /// Produit un ProxyAssembly a partir de l'assemblyPath passé
        /// </summary>
        /// <param name="assemblyPath"></param>
        public void CreateProxy(string assemblyPath)
        {
            // on Crée un assemby dynamique proxy.
            var assemblySource = Assembly.LoadFrom(assemblyPath);
            // Passing false for generateInMemory means the compiled proxy is also written to disk
            // as "<Name>_Proxy.dll" next to the source assembly; the returned Assembly is
            // discarded.
            assemblySource.AsProxyAssembly(false, false);
        }
    }
}
