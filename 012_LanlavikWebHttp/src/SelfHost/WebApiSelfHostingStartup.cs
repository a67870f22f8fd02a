/*
 * OWIN startup that makes the process a self-hosted web server. It first serves static web
 * applications found under the application directory, then mounts the Web API pipeline. Failures
 * while mounting the static servers are logged and rethrown, unless a debug web mode flag is set
 * in the logical call context. Before it is mounted, the Web API configuration is passed to an
 * Initialize method found by reflection on the types recorded in WebApiLoadHelper.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Web.Http;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using Owin;
using Microsoft.Owin.StaticFiles;
using Lanlavik.Data;
using Lanlavik.Diagnostics;

namespace Lanlavik.Web.Http.SelfHost
{
    /// <summary>Classe de démarrage pour la mise en fonctionnement d'un serveur WebApi, elle est utilisé par le framework [assembly: OwinStartup(typeof(WebApiSelfHostingStartup))]
    /// </summary>    
    public class WebApiSelfHostingStartup
    {
        /// <summary>Fonction appelée automatiquement par le framework
        /// </summary>
        /// <remarks>Configure the Owin application instance when it becomes available to the self-hosting WebApi server.</remarks>
        /// <param name="appBuilder">Cet object est instancié automatiquement</param>
        public void Configuration(IAppBuilder appBuilder)
        {
            // Static servers are registered before Web API, so they sit earlier in the OWIN
            // pipeline.
            TryMountFilesServers(appBuilder);
            MountWebApiServer(appBuilder);
        }

        private static void TryMountFilesServers(IAppBuilder appBuilder)
        {
            try
            {
                MountFilesServers(appBuilder);
            }
            catch (Exception ex)
            {
                Trace.Write(ex);
                // Only a stored true suppresses the error. A missing value, or anything that is
                // not a bool, counts as false and the exception is rethrown.
                bool? logicalGetData = CallContext.LogicalGetData("ServiceApplicationBase.IsDebugWebMode") as bool?;
                if (!logicalGetData.HasValue || !logicalGetData.Value)
                {
                    throw;
                }
            }
        }

        private static void MountFilesServers(IAppBuilder appBuilder)
        {
            string applicationBaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string webFilesDirectory = Path.Combine(applicationBaseDirectory, WebConstants.WebApplicationDirectoryPathRelativeToWebApi);

            // The search covers all subdirectories, so each nested folder that holds the default
            // file becomes a candidate application.
            string[] webIndexFiles = Directory.GetFiles(webFilesDirectory, WebConstants.WebFileServerDefaultFileName, SearchOption.AllDirectories);
            // A single index file is served on its own. With zero files the loop mounts nothing,
            // and with several files each is mounted under its own leaf directory name.
            if (webIndexFiles.Length == 1)
            {
                appBuilder.UseUniqueAngularServer(Path.GetDirectoryName(webIndexFiles[0]), $"/{WebConstants.WebFileServerDefaultFileName}");
            }
            else
            {
                foreach (string indexFile in webIndexFiles)
                {
                    Trace.WriteLine("WebApiSelfHostingStartup.MountFilesServers Index Html : " + indexFile, TraceLevel.Verbose);

                    string leafDirectoryName = ExtractLeafDirectoryName(indexFile);

                    appBuilder.UseAngularServer(Path.GetDirectoryName(indexFile), $"/{leafDirectoryName}/{WebConstants.WebFileServerDefaultFileName}");
                }
            }
        }

        private static void MountWebApiServer(IAppBuilder appBuilder)
        {
            var httpConfiguration = new HttpConfiguration();
            // Always sends full exception details to every client.
            httpConfiguration.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;

            // If the helper lacks the base type, the assembly name or the derived type, the
            // configuration is mounted with nothing added by the application.
            if (IsWebApiLoadHelperCompletelyInitialized())
            {
                object webApiBaseInstance = Activator.CreateInstance(ServiceModel.WebApi.WebApiLoadHelper.DerivedType);
                MethodInfo initializeMethod = ServiceModel.WebApi.WebApiLoadHelper.WebApiBaseType.GetMethod("Initialize");

                // Initialize is invoked with the configuration only when the created instance
                // derives from the type that declares it.
                if (initializeMethod.DeclaringType.IsInstanceOfType(webApiBaseInstance))
                {
                    initializeMethod.Invoke(webApiBaseInstance, new object[] { httpConfiguration });
                }
            }

            // Mounting comes after Initialize, so the configuration passed in is already filled
            // in.
            appBuilder.UseWebApi(httpConfiguration);
        }

        private static string ExtractLeafDirectoryName(string indexFile)
        {
            // For example, with W the web application directory name, a file in '...\W\admin'
            // yields 'admin' (the text after the first case-insensitive occurrence of W plus one
            // separator). A deeper folder keeps its inner separators, as in 'admin\sub'.
            int idxWebapp = Path.GetDirectoryName(indexFile).IndexOf(WebConstants.WebApplicationDirectoryName, StringComparison.OrdinalIgnoreCase);
            string leafDirectoryName = Path.GetDirectoryName(indexFile).Substring(idxWebapp + WebConstants.WebApplicationDirectoryName.Length + 1);
            return leafDirectoryName;
        }

        private static bool IsWebApiLoadHelperCompletelyInitialized()
        {
            return ServiceModel.WebApi.WebApiLoadHelper.WebApiBaseType != null &&
                   !string.IsNullOrEmpty(ServiceModel.WebApi.WebApiLoadHelper.ProjectAssemblyName) &&
                   ServiceModel.WebApi.WebApiLoadHelper.DerivedType != null;
        }
    }
}
