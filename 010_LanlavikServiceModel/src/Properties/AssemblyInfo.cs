using System.Runtime.CompilerServices;

// Registers the WCF configuration factories at start (InitializerManager).
[assembly: Lanlavik.ServiceModel.FrameworkAssemblyInitializer]

// The service application's start: the framework's own, unless an assembly names a more derived one.
[assembly: Lanlavik.ServiceModel.Runtime.ServiceApplicationInit("Lanlavik.ServiceModel.Runtime.ServiceApplicationInitBase")]

// The assemblies that use this one's internal members.
[assembly: InternalsVisibleTo("IW.Web.Http")]
[assembly: InternalsVisibleTo("ServicesHost")]
[assembly: InternalsVisibleTo("Backend.Tests")]
