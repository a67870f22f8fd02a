using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ZALNETRO.ServiceModel.Framework")]
[assembly: InternalsVisibleTo("Backend.Tests")]
[assembly: Lanlavik.FrameworkAssemblyInitializer]
