/*
 * Holds one process-wide factory that builds a proxy assembly from a contract assembly path.
 * Instance stays null until RegisterFactory is first called.
 */
using System.Reflection.Emit;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel.Serialization;
using Lanlavik.ServiceModel.Configuration;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
    internal abstract class ProxyAssemblyFactory
    {
        private static ProxyAssemblyFactory _instance;

        internal abstract Assembly CreateProxyAssembly(string assemblyPath);

        internal static ProxyAssemblyFactory Instance { get { return ProxyAssemblyFactory._instance; } }

        internal static void RegisterFactory(ProxyAssemblyFactory factory)
        {
            // Only the first registration is kept, and later factories are ignored without an
            // error.
            if (ProxyAssemblyFactory._instance == null)
            {
                ProxyAssemblyFactory._instance = factory;
            }
        }
    }
}
