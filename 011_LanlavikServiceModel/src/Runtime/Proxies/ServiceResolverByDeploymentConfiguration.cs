/*
 * Resolves a service interface name to an implementation by looking it up in the deployment
 * configuration. Resolve searches server deployments, then client deployments, for the first
 * contract with that name, maps it to a Type through ContractsAndServicesExplorer and creates an
 * instance. If the type is found but cannot be instantiated, it returns null. If the type itself
 * is not found, it returns a type name string, so callers must handle an instance, a string or
 * null. Debug messages go to an optional Logger.
 */
using System;
using System.Reflection;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Logger;
using Microsoft.Extensions.Logging;

namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    /// <summary>
    /// [LanlavikFramework] Service resolver par configuration de deploiement.
    /// Créé une seule fois par enregistrement de résolveur.
    /// </summary>
    public class ServiceResolverByDeploymentConfiguration : IServiceResolver, ILoggerOwner
    {
        /// <summary>
        /// Stays null until set through Logger; while it is null, every log call is silently
        /// dropped.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// <see cref="ILoggerOwner.Logger"/>
        /// </summary>
        public ILogger Logger { get => _logger; set => _logger = value; }

        /// <summary>
        /// [LanlavikFramework] Résoudre l'interface demandée à partir de la configuration
        /// </summary>
        public object Resolve(string interfaceTypeFullName)
        {
            LogAsDebug($"Entrée dans la méthode de résolution : {interfaceTypeFullName}");

            // The entry is logged before this check, and an empty name throws
            // ArgumentNullException just as null does.
            if (String.IsNullOrEmpty(interfaceTypeFullName)) { throw new ArgumentNullException(nameof(interfaceTypeFullName)); }

            ContractBase contract = null;

            LogAsDebug("AVANT récupération du contrat sur ServerDeployment");

            // For each server, deployment groups are searched before consume groups, and the first
            // server with a match wins.
            foreach (var server in  ConfigurationDeployment.Instance.ServerDeploymentCollection)
            {
                
                    contract = server.DeploymentGroupCollection.FindContract(interfaceTypeFullName);
                    if (contract == null)
                    {
                        contract = server.ConsumeGroupCollection.FindContract(interfaceTypeFullName);
                    }
                    if (contract != null)
                    {
                        break;
                    }
                
            }

            LogAsDebug("APRES récupération du contrat sur ServerDeployment");

            // Client deployments are consulted only when no server matched, and only their
            // deployment groups are searched.
            if (contract == null)
            {
                LogAsDebug("AVANT récupération du contrat sur ClientDeployment");
                foreach (var client in ConfigurationDeployment.Instance.ClientDeploymentCollection)
                {

                    contract = client.DeploymentGroupCollection.FindContract(interfaceTypeFullName);
                    if (contract != null)
                    {
                        break;
                    }

                }
                LogAsDebug("APRES récupération du contrat sur ClientDeployment");

            }

            if (contract != null)
            {
                LogAsDebug("Le contrat n'est pas null et a été trouvé.");

                var implementationType = contract.ImplementationType;
                StandardContract standardContract = contract as StandardContract;
                // For a StandardContract, the lookup uses OriginalImplementationType instead of
                // ImplementationType.
                if (standardContract != null)
                {
                    LogAsDebug("Le contrat est Standard, on transforme le nom d'implémentation original.");

                    implementationType = standardContract.OriginalImplementationType;
                }

                LogAsDebug("AVANT récupération du Type d'implémentation.");

                Type t = ContractsAndServicesExplorer.Instance.GetImplementationType(implementationType);

                LogAsDebug("APRES récupération du Type d'implémentation.");

                if (t != null)
                {
                    LogAsDebug($"On a trouvé un type d'implémentation : {t.AssemblyQualifiedName}");

                    try
                    {
                        LogAsDebug($"On gère le cas d'un chargement depuis une assembly chargée dans un AssemblyLoadContext secondaire");

                        // On gère le cas d'un chargement par l'AssemblyLoadContext secondaire
                        Assembly asm = Assembly.Load(t.Assembly.GetName());
                        // The type is swapped for the one with the same full name in the assembly
                        // that Assembly.Load returns for that name. If that assembly lacks the
                        // type, t becomes null, CreateInstance throws and the catch returns null;
                        // a missing public parameterless constructor ends the same way.
                        if (asm != null)
                        {
                            t = asm.GetType(t.FullName);
                        }

                        try
                        {
                            LogAsDebug($"AVANT instantiation de l'implémentation");
                            // Instantiation de l'implémentation
                            return Activator.CreateInstance(t);
                        }
                        finally
                        {
                            LogAsDebug($"APRES instantiation de l'implémentation");
                        }
                    }
                    catch (Exception ex)
                    {

                        // Any failure, whether loading, type lookup or construction, yields null
                        // here; the string results below are reached only when no Type was found
                        // at all.
                        LogAsDebug($"Exception catchée : {ex.GetType().FullName} - Message : {ex.Message}");

                        // REMARQUE: ON ATTERRI ICI S'IL EST PAS POSSIBLE DE CREER UNE IMPLEMENTATION DU TPE DU CONTRAT
                        // NOTAMMENT FONCTIONNEMENT EN DISTANT
                        // LE ServiceProxyBase SAIT MIEUX SAUTER CETTE ETAPE DONC ON REMONTE LA NULLITE.

                        return null;

                    }
                }
                
                if (standardContract != null)
                {
                    // Le type d'implémentation n'a pas été trouvé, on retourne le nom du type d'implémentation original
                    LogAsDebug($"On n'a pas réussi à créer une implémentation, on retourne le type Standard : {standardContract.OriginalImplementationType}");

                    // This returns the implementation type name as a string, not an instance.
                    return standardContract.OriginalImplementationType;
                }
                
                if (contract != null)
                {
                    LogAsDebug($"On n'a pas réussi à créer une implémentation, on retourne le type classique : {contract.ImplementationType}");

                    // Reached for a non-standard contract whose implementation type was not found;
                    // the configured ImplementationType name is returned as a string.
                    return contract.ImplementationType;
                }
            }

            LogAsDebug("Fin de la résolution, le contrat est null !");

            return null;

        }

        private void LogAsDebug(string message) {
            Log(LogLevel.Debug, message);
        }

        private void Log(LogLevel logLevel, string message)
        {
            if (Logger != null)
            {
                Logger.Log(logLevel, message);
            }
        }
    }
}
