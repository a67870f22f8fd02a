/*
 * Single-channel explorer that recognizes contract and service assemblies by their assembly-level
 * attributes, wraps contract assemblies for proxy use, and generates single-channel proxy classes
 * into a namespace.
 */
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lanlavik.ServiceModel.Configuration
{
    internal class SingleChannelContractsAndServicesExplorer
        : CustomContractsAndServicesExplorer
    {
        public SingleChannelContractsAndServicesExplorer(ContractsAndServicesExplorer explorer, Lanlavik.ServiceModel.Configuration.Internal.ProtocolType protocolType)
                                                                           : base(explorer, protocolType)
        {
        }

        protected override ContractsWithProxyAssembly CreateContractsAssemblyWithProxy(Assembly assembly)
        {
            return new SingleChannelContractsAssemblyWithProxy(new Uri(assembly.CodeBase).LocalPath);
        }

        protected override bool IsContractAssembly(Assembly assembly)
        {
            // Reads attribute metadata through CustomAttributeData, which does not construct the
            // attributes, and matches the attribute type by full name with an ordinal comparison,
            // so the match does not depend on the attribute type coming from the same loaded
            // assembly.
            IList<CustomAttributeData> attributes = CustomAttributeData.GetCustomAttributes(assembly);
            CustomAttributeData contractAssemblyAttribute = attributes.FirstOrDefault(attribute =>
                string.Equals(attribute.Constructor.DeclaringType.FullName, typeof(AssemblyStandardContractsAttribute).FullName, StringComparison.Ordinal)
            );

            return contractAssemblyAttribute != null;
        }

        protected override bool IsServiceAssembly(Assembly assembly)
        {
            // Same check as IsContractAssembly, against AssemblyStandardServicesAttribute.
            IList<CustomAttributeData> attributes = CustomAttributeData.GetCustomAttributes(assembly);
            CustomAttributeData serviceAssemblyAttribute = attributes.FirstOrDefault(attribute =>
                string.Equals(attribute.Constructor.DeclaringType.FullName, typeof(AssemblyStandardServicesAttribute).FullName, StringComparison.Ordinal)
            );

            return serviceAssemblyAttribute != null;
        }

        protected override NamespaceDeclarationSyntax GenerateProxyForContract(Type contractType, NamespaceDeclarationSyntax typeNamespace)
        {
            return typeNamespace.WithSingleChannelProxyClass(contractType);
        }
    }
}
