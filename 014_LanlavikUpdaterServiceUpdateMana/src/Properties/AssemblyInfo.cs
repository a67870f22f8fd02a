using System.Runtime.CompilerServices;
using Lanlavik.ServiceModel;

// Holds the Lanlavik.Deployment contracts that the service model looks for.
[assembly: AssemblyContracts]
[assembly: InternalsVisibleTo("Lanlavik.UpdaterService")]
