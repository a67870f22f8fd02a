/*
 * ASP.NET application that starts the services under IIS. On start it restricts outgoing
 * connections to TLS protocols, appends the assembly path to the process PATH, runs initializers,
 * deploys and initialises the server configuration, then loads the service parameters. For each
 * endpoint using the Fah or WebHttp binding it writes a .svc file under the application directory
 * naming a Lanlavik host factory, so IIS can activate that address, and finally passes the
 * parameters to the service application. On end it stops the service application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using System.Net;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.IO;
using System.Configuration;
using System.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Activation.Configuration;
using Lanlavik.Configuration;

namespace Lanlavik.ServiceModel.Activation
{
    public class IisApplication : System.Web.HttpApplication
    {
        /// <summary>
        /// .svc directive templates; {0} receives the implementation type name, and the service
        /// manager uses its own factory.
        /// </summary>
        const string _svcModel = "<%@ ServiceHost Factory=\"Lanlavik.ServiceModel.Activation.IisHostFactory\" Service=\"{0}\"%>";
        const string _svcModelServiceManager = "<%@ ServiceHost Factory=\"Lanlavik.ServiceModel.Activation.IisServiceManagerHostFactory\" Service=\"{0}\"%>";

        #region Other function

        /// <summary>
        /// Appends the directory to the process PATH once; trailing semicolons are trimmed first so
        /// no empty entry appears, e.g. "C:\a;" plus "C:\b" gives "C:\a;C:\b".
        /// </summary>
        private static void SetDLLNativePath(string dllNativePath)
        {
            string path = EnvironmentVariableHelper.Get("PATH", EnvironmentVariableTarget.Process);
            if (!path.Contains(dllNativePath))
            {
                path = path.TrimEnd(';');
                string pathEmpire = path + ";" + dllNativePath;
                EnvironmentVariableHelper.Set("PATH", pathEmpire, EnvironmentVariableTarget.Process);
            }
        }

        #endregion

        #region Event HttpApplication

        public virtual void Application_Start(object sender, EventArgs e)
        {
            // force TLS
            ServicePointManager.SecurityProtocol = (ServicePointManager.SecurityProtocol & ~SecurityProtocolType.Ssl3) | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            string path = PathUtils.GetCurrentAssemblyPath();
            DirectoryInfo dirInfo = Directory.GetParent(path);
            // Parent of the assembly path; generated .svc files are placed under it.
            string wcfPath = dirInfo.FullName;
            SetDLLNativePath(path);

            Lanlavik.Runtime.InitializerManager.Initialize();

            ConfigDeployment.DeployServeurConfiguration(Lanlavik.Configuration.SetupParameters.Default.Service.ConfigFilePrefix, path, TypeHost.ServicesHostIIS);
            ServiceApplicationInitBase.InitServiceApplication(TypeHost.ServicesHostIIS);

            Dictionary<string, ServiceParameter> serviceParameters = new Dictionary<string, ServiceParameter>();
   
            ServicesConfiguration.RegisterStandardServices();

            bool installationPhase = true;
            ServicesConfiguration.LoadConfigurationFromWcfFile(serviceParameters, ref installationPhase);

            foreach (ServiceParameter serviceParameter in serviceParameters.Values)
            {
                foreach (ServiceEndPoint serviceEndpoint in serviceParameter.ServiceEndPointCollection.Values)
                {
                    // Only these bindings are given .svc files for IIS activation.
                    if (serviceEndpoint.Binding == ConstClass.FahBinding || serviceEndpoint.Binding == ConstClass.WebHttpBinding)
                    {
                        Uri uri = new Uri(serviceEndpoint.Address);
                        string svcRelativePath = string.Empty;
                        for (int i = 2; i < uri.Segments.Length; i++)
                        {
                            svcRelativePath += uri.Segments[i];
                        }
                        // An address with two segments or fewer yields an empty path, and no file
                        // is written.
                        if (!String.IsNullOrEmpty(svcRelativePath))
                        {
                            svcRelativePath = Path.Combine(wcfPath, svcRelativePath);
                            CreateSvcFile(svcRelativePath, serviceParameter.ImplementationType);
                        }
                    }
                }
            }

            // Runs after every .svc file is written.
            ServiceApplicationBase.Instance.InternalLoadConfigurations(serviceParameters.Values.ToList());
        }

        public virtual void Application_End(object sender, EventArgs e)
        {
            ServiceApplicationInitBase.StopServiceApplication(TypeHost.ServicesHostIIS);
        }

        #endregion

        #region Private

        /// <summary>
        /// Creates any missing directories, then writes one directive line, overwriting an existing
        /// file of the same name.
        /// </summary>
        private void CreateSvcFile(string fileName, string implementationClass)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            StreamWriter streamWriter = File.CreateText(fileName);
            // The service manager's host serves the one service manager instance of its factory.
            streamWriter.WriteLine(implementationClass == ConstClass.ServiceManagerImplementationIIS ? _svcModelServiceManager : _svcModel, implementationClass);
            streamWriter.Flush();
            streamWriter.Close();
        }
        #endregion
    }
}
