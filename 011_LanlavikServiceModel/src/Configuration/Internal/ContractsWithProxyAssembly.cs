/*
 * Resolves the proxy assembly lazily, the first time ProxyAssembly is read, and keeps it in
 * _proxyAssembly. If the prebuilt proxy file cannot be loaded for any reason, a subclass generates
 * the assembly through CreateProxyAssembly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel.Runtime.Proxies;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
    internal abstract class ContractsWithProxyAssembly : ContractsAssembly
    {
        /// <summary>
        /// Protected so that subclasses share the same cache. Null means nothing has been resolved
        /// yet, so a null result from CreateProxyAssembly makes the next read try again.
        /// </summary>
        protected Assembly _proxyAssembly = null;

        public ContractsWithProxyAssembly(string assemblyPath) : base(assemblyPath)
        {
        }

        public override Assembly ProxyAssembly
        {
            get
            {
                {
                    // Trouver l'assembly de proxy (nom de l'assembly de contrats suivi de _Proxy)
                    // La charger et la retourner
                    // Sinon générer (cf méthode CreateProxyAssembly)
                    if (_proxyAssembly == null)
                    {
                        // This load happens outside the try block, so a missing or invalid
                        // contracts assembly throws to the caller and no proxy is generated.
                        var contractAssembly = Assembly.LoadFrom(AssemblyPath);
                        // Uses the assembly's metadata name, not its file name. For example, a
                        // file C:\app\Contracts.dll whose assembly name is Contracts gives
                        // C:\app\Contracts_Proxy.dll.
                        var proxyPath =
                            Path.Combine(Path.GetDirectoryName(AssemblyPath), contractAssembly.GetName().Name + "_Proxy.dll");
                        try
                        {
                            _proxyAssembly = Assembly.LoadFrom(proxyPath);
                        }
                        catch (FileNotFoundException e)
                        {
                            // The missing-file case is caught first and traced as a warning. Any
                            // other load failure is traced as an error, and both cases then
                            // generate the proxy assembly.
                            Lanlavik.Diagnostics.Trace.Write(e,
                                string.Format(CultureInfo.InvariantCulture,
                                    "Assembly de proxy inexistante {0}. L'assembly sera générée en mémoire.", proxyPath), TraceLevel.Warning);
                            _proxyAssembly = CreateProxyAssembly();
                        }
                        catch (System.Exception e)
                        {
                            Lanlavik.Diagnostics.Trace.Write(e,
                                string.Format(CultureInfo.InvariantCulture,
                                    "Impossible de charger l'assembly de proxy: {0}. L'assembly sera générée en mémoire.",
                                    proxyPath), TraceLevel.Error);
                            _proxyAssembly = CreateProxyAssembly();
                        }
                    }
                    return _proxyAssembly;
                }
            }
        }

        protected abstract Assembly CreateProxyAssembly();
    }
}
