using System;
using System.Collections.Generic;
using System.Linq;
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
    internal class WcfStandardContractsAndServicesExplorer : WcfContractsAndServicesExplorer
    {
        public WcfStandardContractsAndServicesExplorer(ContractsAndServicesExplorer explorer, ProtocolType protocolType)
            : base(explorer, protocolType)
        {
        }

        /// <summary>
        ///     Identifie les types interfaces permettant de définir les contrats de services.
        ///     Ces contrats peuvent être liés à un client rpc interne ou encore à un service wcf.
        /// </summary>
        protected internal override void IdentifyContracts()
        {
            // Uses IdentifyContractsOriginal instead of the external/WCF split in the base class.
            IdentifyContractsOriginal();
        }

        protected override ContractsWithProxyAssembly CreateContractsAssemblyWithProxy(System.Reflection.Assembly assembly)
        {
            // Same CodeBase to local path conversion as the base class, but builds a
            // StandardContractsAssembly, which StandardServiceProxyFactory later casts to.
            return new StandardContractsAssembly(new Uri(assembly.CodeBase).LocalPath);
        }

        protected override bool IsContractAssembly(System.Reflection.Assembly assembly)
        {
            return StandardContractsAndServicesHelper.IsContractAssembly(assembly);
        }

        /// <summary>
        ///     Retourne True si l'assembly est une assembly de service
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        protected override bool IsServiceAssembly(System.Reflection.Assembly assembly)
        {
            var attributesDatas = System.Reflection.CustomAttributeData.GetCustomAttributes(assembly);
            var serviceAttributeData = attributesDatas.FirstOrDefault(attribute =>
                string.Equals(attribute.Constructor.DeclaringType.FullName,
                    typeof(AssemblyStandardServicesAttribute).FullName, StringComparison.Ordinal));
            return serviceAttributeData != null;
        }

        /// <inheritdoc cref="ContractsAndServicesExplorer.ReadContractAssembliesFile" />
        protected internal override IEnumerable<string> ReadContractAssembliesFile(string clientContractsPath)
        {
            // There is never a contract assemblies file for standard contracts, so an empty list
            // is returned rather than null.
            return new List<string>();
        }

        /// <inheritdoc cref="ContractsAndServicesExplorer.WriteContractAssembliesFile" />
        protected internal override void WriteContractAssembliesFile(string clientContractsPath)
        {
        }

        protected override NamespaceDeclarationSyntax GenerateProxyForContract(Type contractType,
            NamespaceDeclarationSyntax typeNamespace)
        {
            // Order matters: the cloned interface comes first, then the proxy class and then the
            // stub class, all added to the same namespace.
            typeNamespace = typeNamespace.WithWcfStandardClonedInterface(contractType);
            typeNamespace = typeNamespace.WithWcfStandardProxyClass(contractType);
            return typeNamespace.WithWcfStandardStubClass(contractType);
        }
    }
}
