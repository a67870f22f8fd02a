using Lanlavik.ServiceModel;

// Holds DeploymentService, the implementation that the service host opens.
[assembly: AssemblyServices]
