// The service contracts of this assembly are found by the service model through this mark.
[assembly: Lanlavik.ServiceModel.AssemblyContracts]
// Holds the services of these contracts, that the service host opens.
[assembly: Lanlavik.ServiceModel.AssemblyServices]
