using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using Lanlavik.Data;
using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel;

namespace Lanlavik.ServiceModel.WebApi
{
	/// <summary>
	/// Helper Web Api
	/// </summary>
    public static class WebHostManager
	{
		public static string ServerUrl { get; private set; }

		internal static bool IsModeDev;

		/// <summary>
		/// The starting type is kept only in the logical call context, where DerivedType reads it.
		/// </summary>
		public static void RegisterStartingInfo(string startingAssemblyName, string startingType)
		{
			WebApiLoadHelper.ProjectAssemblyName = startingAssemblyName;
			CallContext.LogicalSetData("WebApiLoadHelper.ProjectAssemblyName", startingAssemblyName);
			CallContext.LogicalSetData("WebApiLoadHelper.StartingType", startingType);
		}

		/// <summary>
		/// Starts the processus of service self hosting
		/// </summary>
		public static IDisposable Start()
		{
			AppDomainSetup setupInformation = AppDomain.CurrentDomain.SetupInformation;
			// Concatenated as-is, so the directory path must join onto the base without a missing
			// or doubled separator.
			setupInformation.ApplicationBase += WebConstants.WebApiDirectoryPath;
			setupInformation.ShadowCopyFiles = "false";

			// app config gestion
			// Mono shares an assembly loaded from one file by several domains, with the references it resolved in
			// the first: a scan of Web/Server in this domain would tie the web servers' domain to this domain's
			// copies of the assemblies that both folders hold. The project assembly is looked for in a domain of its own.
			var scanAppDomain = AppDomain.CreateDomain(WebConstants.WebServersAppDomainName + " scan", null, setupInformation);
			scanAppDomain.DoCallBack(ScanDirectoryForProjectAssemblyName);
			// Read back through domain data before the scan domain is unloaded.
			string projectAssemblyname = (string)scanAppDomain.GetData("WebApiLoadHelper.ProjectAssemblyName");
			AppDomain.Unload(scanAppDomain);
            if (!string.IsNullOrEmpty(projectAssemblyname))
			{
				string filename = projectAssemblyname + ".dll.config";
				string fullname = Path.Combine(WebConstants.WebApiDirectoryPath, filename);
				// The project's <name>.dll.config becomes the configuration of the web servers'
				// domain. If that file is missing, ReadAllBytes throws and Start fails.
				setupInformation.SetConfigurationBytes(File.ReadAllBytes(fullname));
			}
			else
			{
				Trace.Write("WebHostManager.Start() :\u00A0L'assembly projet dérivant de WebApiApplicationBase n'a pas été trouvée.", TraceLevel.Error);
			}

			CallContext.LogicalSetData("ServiceApplicationBase.IsDebugWebMode", ServiceApplicationBase.Instance.IsDebugWebMode);
			CallContext.LogicalSetData("WebHostManager.IsModeDev", IsModeDev);

			// AppDomain de démarrage des WebServers
			var webApiAppDomain = AppDomain.CreateDomain(WebConstants.WebServersAppDomainName, null, setupInformation);
			webApiAppDomain.DoCallBack(ScanDirectoryForWebApiHost);

			// The names were set by ScanDirectoryForWebApiHost running in the new domain. If the
			// type was not found, they are null and this call fails.
			var webApiServers = (IWebHost)webApiAppDomain.CreateInstanceAndUnwrap((string)CallContext.LogicalGetData("WebApiMarshalByRefType assembly name"), (string)CallContext.LogicalGetData("WebApiMarshalByRefType fullname"));

			ServerUrl = webApiServers.GetServerUrl();

			// The caller owns the returned IDisposable.
			return webApiServers.Start();
		}

		private static void ScanDirectoryForProjectAssemblyName()
		{
			AppDomain.CurrentDomain.SetData("WebApiLoadHelper.ProjectAssemblyName", WebApiLoadHelper.ProjectAssemblyName);
		}

		private static void ScanDirectoryForWebApiHost()
		{
			string directory = AppDomain.CurrentDomain.BaseDirectory;
			// This is IW.Web.Http.dll, a different file from the IP.Web.Http.dll that
			// WebApiLoadHelper scans for.
			string file = Path.Combine(directory, "IW.Web.Http.dll");
			var hertImplAssembly = Assembly.LoadFrom(file);
			var webApiType = hertImplAssembly.GetType("Lanlavik.Web.Http.SelfHost.WebApiMarshalByRefType");
			if (webApiType != null)
			{
				CallContext.LogicalSetData("WebApiMarshalByRefType assembly name", webApiType.Assembly.FullName);
				CallContext.LogicalSetData("WebApiMarshalByRefType fullname", webApiType.FullName);
			}
			else
			{
				Trace.Write("WebHostManager.ScanDirectoryForWebApiHost() :\u00A0le type WebApiMarshalByRefType n'a pas été trouvé.", TraceLevel.Error);
			}
		}
	}
}
