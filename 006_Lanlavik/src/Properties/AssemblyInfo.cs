// The service contracts of this assembly are found by the service model through this mark.
[assembly: Lanlavik.ServiceModel.AssemblyContracts]
