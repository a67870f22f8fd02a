/*
 * Finds, for one protocol, which assemblies hold contracts or services and which of their types
 * are contracts or service implementations. Subclasses decide membership through
 * IsContractAssembly and IsServiceAssembly, and CreateContractsAssemblyWithProxy builds the record
 * for each contract assembly. ContainsContractsOrServices sorts each candidate assembly into two
 * lazily created lists, which GetContractAssemblies and GetServiceAssemblies return.
 * FillContractAssembliesFrom and FillServiceAssembliesFrom reset and load the working sets.
 * IdentifyContracts and IdentifyServices scan only those sets, so they find nothing until the Fill
 * methods have run. GenerateProxyType and GetImplementationType then read the types found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lanlavik.ServiceModel.Configuration.Internal;
using Microsoft.CodeAnalysis.CSharp.Syntax;

#nullable disable

namespace Lanlavik.ServiceModel.Configuration
{
    internal abstract class CustomContractsAndServicesExplorer
    {
        /// <summary>
        /// Explorer this instance was created for; the constructor sets it and it is read-only
        /// after that.
        /// </summary>
        protected readonly ContractsAndServicesExplorer _explorer = null;

        protected readonly ProtocolType _protocolType;

        /// <summary>
        /// Each key is a contract assembly and each value is the record
        /// CreateContractsAssemblyWithProxy built for it; IdentifyContractsOriginal scans these
        /// keys.
        /// </summary>
        protected Dictionary<Assembly, ContractsWithProxyAssembly> _assembliesWithContracts = new Dictionary<Assembly, ContractsWithProxyAssembly>();
        /// <summary>
        /// Grows on each identification pass and is never cleared here, so running
        /// IdentifyContracts twice lists every interface twice.
        /// </summary>
        protected IList<Type> _contractTypes = new List<Type>();
        protected IList<Assembly> _assembliesWithServices = new List<Assembly>();
        protected List<Type> _serviceImplementationTypes = new List<Type>();

        /// <summary>
        /// Both lists stay null until ContainsContractsOrServices matches an assembly, so the Get
        /// methods return null rather than an empty sequence when nothing matched.
        /// </summary>
        protected IList<Assembly> _contractAssembliesForTemporaryAppDomain = null;
        protected IList<Assembly> _serviceAssembliesForTemporaryAppDomain = null;

        internal CustomContractsAndServicesExplorer(ContractsAndServicesExplorer explorer, ProtocolType protocolType)
        {
            _explorer = explorer;
            _protocolType = protocolType;
        }

        internal Dictionary<Assembly, ContractsWithProxyAssembly> AssembliesWithContracts => _assembliesWithContracts;

        internal IEnumerable<Type> ContractTypes => _contractTypes;

        internal IEnumerable<Assembly> AssembliesWithServices => _assembliesWithServices;

        internal List<Type> ServiceImplementationTypes => _serviceImplementationTypes;

        protected abstract bool IsContractAssembly(Assembly assembly);
        protected abstract bool IsServiceAssembly(Assembly assembly);
        protected abstract ContractsWithProxyAssembly CreateContractsAssemblyWithProxy(Assembly assembly);

        protected internal ProtocolType ProtocolType => _protocolType;

        protected internal virtual void AddCustomContractAssemblies()
        {
        }

        /// <summary>
        /// The two checks are independent, so one assembly can go into both lists; calling this
        /// twice with the same assembly adds it twice.
        /// </summary>
        protected internal virtual void ContainsContractsOrServices(Assembly assembly)
        {
            if (IsContractAssembly(assembly))
            {
                if (_contractAssembliesForTemporaryAppDomain == null)
                {
                    _contractAssembliesForTemporaryAppDomain = new List<Assembly>();
                }
                _contractAssembliesForTemporaryAppDomain.Add(assembly);
            }

            if (IsServiceAssembly(assembly))
            {
                if (_serviceAssembliesForTemporaryAppDomain == null)
                {
                    _serviceAssembliesForTemporaryAppDomain = new List<Assembly>();
                }
                _serviceAssembliesForTemporaryAppDomain.Add(assembly);
            }
        }

        protected internal virtual IEnumerable<Assembly> GetContractAssemblies()
        {
            return _contractAssembliesForTemporaryAppDomain;
        }

        protected internal virtual IEnumerable<Assembly> GetServiceAssemblies()
        {
            return _serviceAssembliesForTemporaryAppDomain;
        }

        protected internal virtual void IdentifyContracts()
        {
            IdentifyContractsOriginal();
        }

        /// <summary>
        /// Every interface in each contract assembly counts as a contract, nested and non-public
        /// ones included; GetTypes throws ReflectionTypeLoadException if some type cannot be
        /// loaded.
        /// </summary>
        protected void IdentifyContractsOriginal()
        {
            foreach (Assembly assembly in _assembliesWithContracts.Keys)
            {
                foreach (Type type in assembly.GetTypes())
                {

                    if (type.IsInterface)
                    {
                        _contractTypes.Add(type);
                    }
                }
            }
        }

        protected internal virtual void IdentifyServices()
        {
            IdentifyServicesProtected();
        }

        /// <summary>
        /// Every non-interface type counts as a service implementation, so abstract classes,
        /// structs, enums and helper classes in a service assembly are all added.
        /// </summary>
        protected void IdentifyServicesProtected()
        {
            foreach (Assembly assembly in _assembliesWithServices)
            {
                foreach (Type type in assembly.GetTypes()) // Several services can exist in the same assembly
                {
                    if (!type.IsInterface)
                    {
                        _serviceImplementationTypes.Add(type);
                    }
                }
            }
        }

        /// <summary>
        /// The default returns an empty list, so callers can enumerate the result without a null
        /// check.
        /// </summary>
        protected internal virtual IEnumerable<string> ReadContractAssembliesFile(string clientContractsPath)
        {
            return new List<string>();
        }

        protected internal virtual void WriteContractAssembliesFile(string clientContractsPath)
        {
        }

        /// <summary>
        /// Clears first, so each call replaces the previous set; an assembly given twice makes
        /// Dictionary.Add throw ArgumentException and leaves the set partly filled.
        /// </summary>
        internal void FillContractAssembliesFrom(IEnumerable<Assembly> contractAssemblies
        )
        {
            _assembliesWithContracts.Clear();

            foreach (Assembly contractAssembly in contractAssemblies)
            {
                _assembliesWithContracts.Add(contractAssembly, CreateContractsAssemblyWithProxy(contractAssembly));
            }
        }

        /// <summary>
        /// Clears first, so each call replaces the previous set; duplicate assemblies are kept, and
        /// each one is scanned again by IdentifyServicesProtected.
        /// </summary>
        internal void FillServiceAssembliesFrom(IEnumerable<Assembly> serviceAssemblies)
        {
            _assembliesWithServices.Clear();

            foreach (Assembly serviceAssembly in serviceAssemblies)
            {
                _assembliesWithServices.Add(serviceAssembly);
            }
        }

        /// <summary>
        /// Compares Type.FullName by exact, case-sensitive equality and returns the first match, or
        /// null when no type matches; nested types use '+' in FullName.
        /// </summary>
        protected internal virtual Type GetImplementationType(string implementationTypeName)
        {
            return ServiceImplementationTypes.FirstOrDefault(type => type.FullName == implementationTypeName);
        }

        /// <summary>
        /// Passes on only types that IdentifyContracts recorded, compared by reference; any other
        /// type gets the namespace back unchanged.
        /// </summary>
        internal NamespaceDeclarationSyntax GenerateProxyType(Type contractType, NamespaceDeclarationSyntax typeNamespace)
        {
            if (ContractTypes.Contains(contractType))
            {
                return GenerateProxyForContract(contractType, typeNamespace);

            }
            return typeNamespace;
        }

        /// <summary>
        /// The base version returns null, so GenerateProxyType returns null for a recorded contract
        /// unless a subclass overrides this.
        /// </summary>
        protected virtual NamespaceDeclarationSyntax GenerateProxyForContract(Type contractType, NamespaceDeclarationSyntax typeNamespace)
        {
            return null;
        }
    }
}
