using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyVersion(ThisAssembly.AssemblyVersion)]
[assembly: AssemblyFileVersion(ThisAssembly.AssemblyFileVersion)]
[assembly: AssemblyInformationalVersion(ThisAssembly.AssemblyInformationalVersion)]

// The parts that use this assembly's internal members.
[assembly: InternalsVisibleTo("ZALNETRO.ServiceModel.Framework")]
[assembly: InternalsVisibleTo("ZALNETRO.ServiceModel")]
[assembly: InternalsVisibleTo("IP.Data")]
[assembly: InternalsVisibleTo("IP.ServiceModel")]
[assembly: InternalsVisibleTo("IW.Web.Http")]
[assembly: InternalsVisibleTo("Lanlavik.Contracts")]
[assembly: InternalsVisibleTo("Backend.Tests")]
