using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime.Proxies;
using ZALNETRO.Data;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    ///     Cette classe permet de parcourir le répertoire de l'application ou du service à la recherche des assemblies
    ///     contenant des contrats
    ///     et des services. Le résultat de cette recherche peut être sauvegardé dans un fichier, c'est à dire dans le fichier
    ///     de configuration de l'application
    ///     ou du service (wcf.app.config). Dans ce cas, lors des prochains appels à cette classe, c'est ce fichier de
    ///     configuration qui sera lu au lieu de parcourir
    ///     les différents répertoires (à moins de forcer le parcours de ces répertoires). En cas de modification d'un contrat,
    ///     il faut demander le nouvel enregistrement
    ///     des contrats et services dans le fichier de configuration.
    ///     <br />
    ///     <br />
    ///     L'ensemble des assemblies à scanner peut être fournit ou non à cette classe. S'il est fournit alors seul ces
    ///     assemblies seront scannés. Il faut pour cela préciser ces assemblies
    ///     dans le projet principal système (serveur ou client).
    ///     <br />
    ///     <br />
    ///     Pour les Services WCF, l'enregistrement des contrats et services doit se faire manuellement à l'aide de ServiceHost
    ///     et Stubs. Dans ce cas, il n'y a pas d'écriture
    ///     possible du fichier de configuration comportant les assemblies à scanner. La sauvegarde de ces informations est
    ///     faite avec la classe StandardServiceHost.
    /// </summary>
    internal class WcfContractsAndServicesExplorer : CustomContractsAndServicesExplorer
    {
        /// <summary>
        /// Filled by IdentifyContracts with types marked ExternalContractAttribute; kept apart from
        /// _contractTypes so they get no standard WCF proxy handling.
        /// </summary>
        protected List<Type> _externalContractTypes = new List<Type>();
        /// <summary>
        /// Set once a contract assemblies file has been read with entries or written, so
        /// WriteContractAssembliesFile writes at most once per instance.
        /// </summary>
        protected bool _hasContractAssembliesfile;

        public WcfContractsAndServicesExplorer(ContractsAndServicesExplorer explorer, ProtocolType protocolType)
            : base(explorer, protocolType)
        {
        }

        /// <summary>
        ///     Les types des contrats externes identifiés dans les assemblies.
        ///     Ces types sont ajoutés par la méthode IdentifyContracts.
        /// </summary>
        internal IEnumerable<Type> ExternalContractTypes => _externalContractTypes;

        protected override ContractsWithProxyAssembly CreateContractsAssemblyWithProxy(System.Reflection.Assembly assembly)
        {
            return new WCFContractsAssembly(new Uri(assembly.CodeBase).LocalPath);
        }

        /// <summary>
        ///     Identifie les types interfaces permettant de définir les contrats de services.
        ///     Ces contrats peuvent être liés à un client rpc interne ou encore à un service wcf.
        /// </summary>
        protected internal override void IdentifyContracts()
        {
            // Only assemblies already kept as contract assemblies are scanned, so this must run
            // after the assembly search.
            foreach (var assembly in _assembliesWithContracts.Keys)
            {
                foreach (var type in assembly.GetTypes())
                {
                    // A type carrying both attributes counts as external only, because the
                    // external check comes first and the else branch is skipped.
                    if (!_externalContractTypes.Contains(type) &&
                        type.GetCustomAttributes(typeof(ExternalContractAttribute), false).Length > 0)
                    {
                        _externalContractTypes.Add(type);
                    }
                    else if (!_contractTypes.Contains(type) &&
                             type.GetCustomAttributes(typeof(ServiceContractAttribute), false).Length > 0)
                    {
                        _contractTypes.Add(type);
                    }
                }
            }
        }

        /// <inheritdoc cref="ContractsAndServicesExplorer.ReadContractAssembliesFile" />
        protected internal override IEnumerable<string> ReadContractAssembliesFile(string clientContractsPath)
        {
            // An empty result is reported as null, not as an empty list, and leaves
            // _hasContractAssembliesfile false so the file can still be written later.
            var assemblyFileNames = WcfConfigurationDeployment.ReadWcfAssembliesContractsConfig(clientContractsPath);
            if (assemblyFileNames.Any())
            {
                _hasContractAssembliesfile = true;
                return assemblyFileNames;
            }

            return null;
        }

        /// <inheritdoc cref="ContractsAndServicesExplorer.WriteContractAssembliesFile" />
        /// <summary>
        ///     Dans le cas de WCF ce fichier n'est écrit que une fois malgré qu'il peu y avoir plusieurs client WCF. Le fichier
        ///     est écrit par un client
        ///     et les autres clients redeploient un fichier deja généré afin de generer plus tard le fichier app.config
        /// </summary>
        protected internal override void WriteContractAssembliesFile(string clientContractsPath)
        {
            // Clients after the first one find the flag already set and leave the existing file
            // untouched.
            if (!_hasContractAssembliesfile)
            {
                WcfConfigurationDeployment.WriteWcfAssembliesContractsConfig(
                    _assembliesWithContracts.Keys, clientContractsPath);
                _hasContractAssembliesfile = true;
            }
        }

        protected override bool IsContractAssembly(System.Reflection.Assembly assembly)
        {
            var attributesDatas = System.Reflection.CustomAttributeData.GetCustomAttributes(assembly);
            // Attributes are matched by full type name, not by type identity, because the assembly
            // may be loaded reflection-only, where attribute instances cannot be built.
            var contractAttributeData = attributesDatas.FirstOrDefault(attribute =>
                string.Equals(attribute.Constructor.DeclaringType.FullName,
                    typeof(AssemblyContractsAttribute).FullName, StringComparison.Ordinal) ||
                string.Equals(attribute.Constructor.DeclaringType.FullName,
                    typeof(AssemblyExternalContractsAttribute).FullName, StringComparison.Ordinal));
            if (contractAttributeData != null)
            {
                var externalContractAttributeData = attributesDatas.FirstOrDefault(attribute =>
                    string.Equals(attribute.Constructor.DeclaringType.FullName,
                        typeof(AssemblyExternalContractsAttribute).FullName, StringComparison.Ordinal));
                var standardContractAttributeData = attributesDatas.FirstOrDefault(attribute =>
                    string.Equals(attribute.Constructor.DeclaringType.FullName,
                        typeof(AssemblyStandardContractsAttribute).FullName, StringComparison.Ordinal));
                // An assembly marked as contract assembly is rejected only when it also carries
                // both the external and the standard markers; either one alone still counts.
                if (externalContractAttributeData == null || standardContractAttributeData == null)
                {
                    return true;
                }
            }

            return false;
        }

        protected override bool IsServiceAssembly(System.Reflection.Assembly assembly)
        {
            var attributesDatas = System.Reflection.CustomAttributeData.GetCustomAttributes(assembly);
            // Only AssemblyServicesAttribute counts here; the standard explorer looks for
            // AssemblyStandardServicesAttribute instead.
            var serviceAttributeData = attributesDatas.FirstOrDefault(attribute =>
                string.Equals(attribute.Constructor.DeclaringType.FullName,
                    typeof(AssemblyServicesAttribute).FullName, StringComparison.Ordinal));
            return serviceAttributeData != null;
        }

        protected override NamespaceDeclarationSyntax GenerateProxyForContract(Type contractType,
            NamespaceDeclarationSyntax typeNamespace)
        {
            return typeNamespace.WithWcfProxyClass(contractType);
        }
    }
}
