using System;
using System.Reflection;
using System.IO;
using Microsoft.Extensions.Logging;
using Lanlavik.Diagnostics;
using Lanlavik.ComponentModel;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
    /// <summary>
    /// Class that allows to find back Proxy Assembly in 2 different ways :
    /// 1) Use the Proxy Assembly Compiled
    /// 2) Create the Proxy Assembly in Memory
    /// </summary>
    internal class StandardContractsAssembly : ContractsWithProxyAssembly
    {
        public StandardContractsAssembly(string assemblyPath)
            : base(assemblyPath)
        { }

        /// <summary>
        /// Lazily loads the precompiled "&lt;ContractAssemblyName&gt;_Proxy.dll" from the folder of
        /// the contract assembly. On any load failure it falls back to in-memory generation. The
        /// value is cached, but there is no lock, so concurrent first access may load more than
        /// once.
        /// </summary>
        public override Assembly ProxyAssembly
        {
            get
            {
                if (this._proxyAssembly == null)
                {
                    //Récupère l'assembly qui contient la définition de ce service .NET WCF
                    Assembly serviceContractAssembly = Assembly.LoadFrom(this.AssemblyPath);

                    string proxyFilePath = Path.Combine(Path.GetDirectoryName(this.AssemblyPath), serviceContractAssembly.GetName().Name + "_Proxy.dll");
                    //Recherche de l'assembly de proxy pré-compilé
                    try
                    {
                        this._proxyAssembly = Assembly.LoadFrom(proxyFilePath);
                    }
                    catch (FileNotFoundException ex)
                    {
                        Trace.Write(ex, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Assembly de proxy inexistante {0}. L'assembly sera générée en mémoire.", proxyFilePath), TraceLevel.Verbose);

                        //S'il ne trouve pas d'assembly de proxy, il le génère en mémoire
                        this._proxyAssembly = this.CreateProxyAssembly();
                    }
                    catch (Exception ex)
                    {
                        Trace.Write(ex, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Impossible de charger l'assembly de proxy: {0}. L'assembly sera générée en mémoire.", proxyFilePath), TraceLevel.Error);

                        //S'il ne trouve pas d'assembly de proxy, il le génère en mémoire
                        this._proxyAssembly = this.CreateProxyAssembly();
                    }
                }

                return this._proxyAssembly;
            }
        }

        protected override Assembly CreateProxyAssembly()
        {
            // This depends on a registered ProxyAssemblyFactory. Without one, Instance is null.
            return ProxyAssemblyFactory.Instance.CreateProxyAssembly(this.AssemblyPath);
        }
    }
}
