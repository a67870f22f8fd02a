using System.Runtime.CompilerServices;

// The assemblies that use this one's internal members.
[assembly: InternalsVisibleTo("ZALNETRO.ServiceModel.Framework")]
[assembly: InternalsVisibleTo("IP.ServiceModel")]
[assembly: InternalsVisibleTo("Lanlavik.UpdaterService.UpdateManager")]
[assembly: InternalsVisibleTo("IW.Web.Http")]
[assembly: InternalsVisibleTo("ServicesHost")]
[assembly: InternalsVisibleTo("Backend.Tests")]

// Registers the single channel configuration factory and the proxy factory at start (InitializerManager).
[assembly: Lanlavik.ServiceModel.MwcAssemblyInitializer]

// This assembly holds service contracts (IServiceManager, IExternalServiceManagerV1) and the
// implementation of ExternalServiceManagerV1, which the contracts and services explorers look for.
[assembly: Lanlavik.ServiceModel.AssemblyContracts]
[assembly: Lanlavik.ServiceModel.AssemblyServices]
