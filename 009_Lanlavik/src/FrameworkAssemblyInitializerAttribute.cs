using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Lanlavik.ComponentModel;
using Lanlavik.IdentityModel;
using Lanlavik.IO;
using Lanlavik.Runtime;

namespace Lanlavik
{
    internal static class AssemblyLoaderForDependencyInjection
    {
        private static IEnumerable<string> _serverAssembliesToLoad = null;
        private static IEnumerable<string> ServerAssembliesToLoad
        {
            get
            {
                if (_serverAssembliesToLoad == null)
                {
                    _serverAssembliesToLoad = new List<string>
                    {
                        "IP.Data.Framework.dll",
                        "IP.ServiceModel.Framework.dll",
                        "IW.ServiceModel.Framework.dll",
                        "IW.ServiceModel.MWC.dll",
                    };
                }
                return _serverAssembliesToLoad;
            }
        }

        private static IEnumerable<string> _clientAssembliesToLoad = null;
        private static IEnumerable<string> ClientAssembliesToLoad
        {
            get
            {
                if (_clientAssembliesToLoad == null)
                {
                    _clientAssembliesToLoad = new List<string>
                    {
                        "IP.Data.Framework.dll",
                        "IP.ServiceModel.Framework.dll",
                        "IW.Data.Framework.dll",
                        "IW.ServiceModel.Framework.dll",
                        "IW.ServiceModel.MWC.dll",
                    };
                }
                return _clientAssembliesToLoad;
            }
        }

        /// <summary>
        /// Injects the server dependencies.
        /// </summary>
        internal static void InjectServerDependencies()
        {
            foreach (var assemblyName in ServerAssembliesToLoad)
            {
                LoadDependencyInjectionAssembly(assemblyName);
            }
        }

        /// <summary>
        /// Injects the client dependencies.
        /// </summary>
        internal static void InjectClientDependencies()
        {
            foreach (var assemblyName in ClientAssembliesToLoad)
            {
                LoadDependencyInjectionAssembly(assemblyName);
            }
        }

        /// <summary>
        /// Loads the dependency injection assembly.
        /// </summary>
        /// <param name="assemblyName">Name of the assembly.</param>
        private static void LoadDependencyInjectionAssembly(string assemblyName)
        {
            if (File.Exists(assemblyName))
            {
                Assembly.LoadFrom(assemblyName);
            }
        }
    }

    [global::System.AttributeUsage(global::System.AttributeTargets.Module | global::System.AttributeTargets.Assembly, Inherited = true, AllowMultiple = true)]
    public sealed class FrameworkAssemblyInitializerAttribute : InitializerAttribute
    {
        /// <summary>
        /// Initializes the specified assembly.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        public override void Initialize(System.Reflection.Assembly assembly)
        {
            ObjectContext.IsTransparentProxy = System.Runtime.Remoting.RemotingServices.IsTransparentProxy;

#if !SILVERLIGHT &&!PORTABLE
            // these components can be replaced later for special client requirements
            JsonWebTokenHelper.RegisterTokenManager(new JsonWebTokenManager());
            BurningBase.RegisterBurningBase(new FrameworkBurningBase());
            BurningManager.RegisterRealBurningBaseType(typeof(Lanlavik.IO.Imapi.BurningImapiV2));
#endif
        }
    }

}
