using Lanlavik.Configuration;
using Lanlavik.Diagnostics;
using Lanlavik.IO;
using Lanlavik.ServiceModel.WebApi;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.Hosting;
using Microsoft.Owin.StaticFiles;
using Owin;
using System;
using System.IO;
using System.Reflection;

namespace Lanlavik.Web.Http.SelfHost
{
    /// <summary>
    /// This class is used by the Lanlavik.ServiceModel.WebApi assembly to configure and start OWIN web api.
    /// </summary>
    public class WebApiMarshalByRefType : MarshalByRefObject, IWebHost
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="WebApiMarshalByRefType"/> object.
        /// </summary>
        public WebApiMarshalByRefType()
        {
            // Set first so that configuration reads use this assembly's directory.
            SetupInformations.SetupConfigDirectory = PathUtils.GetCurrentAssemblyPath();

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolve);
        }

        /// <summary>
        /// Probes the web API directory for assemblies the runtime cannot find. Returning null lets
        /// resolution fail normally.
        /// </summary>
        Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var assemblyPath = Path.Combine(Data.WebConstants.WebApiDirectoryPath, new AssemblyName(args.Name).Name + ".dll");

            if (File.Exists(assemblyPath))
            {
                return Assembly.LoadFrom(assemblyPath);
            }

            return null;
        }

        #endregion

        #region public IDisposable Start method

        /// <summary>
        /// Configure &amp; start the OWIN web api.
        /// </summary>
        /// <returns>Returns OWIN pipline.</returns>
        public IDisposable Start()
        {
            // The caller owns the returned handle, and disposing it stops the server.
            return WebApp.Start<WebApiSelfHostingStartup>(SetupParameters.Default.Client.WebApiBaseAddress);
        }

        /// <summary>
        /// Returns the web api base address.
        /// </summary>
        /// <returns></returns>
        public string GetServerUrl()
        {
            return SetupParameters.Default.Client.WebApiBaseAddress;
        }

        #endregion
    }
}
