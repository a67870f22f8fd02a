/*
 * Finds contract and service assemblies among a list of files by scanning them in a short-lived
 * AppDomain, then loads the ones found into the current domain, grouped by protocol.
 * LoadAssemblies builds the temporary domain, passes it the file list and the explorer through
 * AppDomain data slots, and runs ScanDirectoryAndLoadAssembliesForReflexion there with DoCallBack.
 * That callback loads each file reflection-only, lets the explorer classify it, and stores
 * assembly full names keyed by protocol name. LoadAssemblies reads those names back, loads the
 * assemblies normally, and unloads the temporary domain in the background.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using Lanlavik.IO;
using Lanlavik.Runtime;
using Lanlavik.ServiceModel.Configuration.Internal;
using ZALNETRO.Data;

// ReSharper disable InconsistentNaming

namespace Lanlavik.ServiceModel.Configuration
{
    [Serializable]
    public class TemporaryAppDomainContractsAndServicesAssembliesLoader : IContractsAndServicesAssembliesLoader
    {
        private const string _appDomainContractAssemblyNames = "AppDomainInfo:ContractAssemblyNames";
        private const string _appDomainServiceAssemblyNames = "AppDomainInfo:ServiceAssemblyNames";
        private const string _appDomainInfoAssembliesListToScan = "AppDomainInfoAssembliesListToScan";
        private const string _appDomainInfoExplorer = "AppDomainInfoAssembliesExplorer";

        /// <summary>
        /// Not serialized, so the copy of this loader that runs the callback inside the temporary
        /// domain has no factory. It is used only on the calling side, to unload the domain without
        /// blocking.
        /// </summary>
        [NonSerialized] private readonly System.Threading.Tasks.TaskFactory _factory =
            new System.Threading.Tasks.TaskFactory(new System.Threading.Tasks.ConcurrentExclusiveSchedulerPair()
                .ConcurrentScheduler);

        /// <inheritdoc />
        internal Dictionary<string,
                Dictionary<ProtocolType,
                    IEnumerable<Assembly>>>
            LoadAssemblies(ContractsAndServicesExplorer explorer,
                IEnumerable<string> assemblyFilesToScan, string binPath)
        {
            var assembliesList =
                new Dictionary<string,
                    Dictionary<ProtocolType, IEnumerable<Assembly>>>();
            // The temporary domain's setup comes from the current domain's, with the base
            // directory set to this assembly's folder, the probing path set to binPath and shadow
            // copying off.
            var appDomainSetup = AppDomain.CurrentDomain.SetupInformation;
            appDomainSetup.ApplicationBase = PathUtils.GetCurrentAssemblyPath();
            appDomainSetup.PrivateBinPath = binPath;
            appDomainSetup.ShadowCopyFiles = "false";
            var temporaryAppDomain = AppDomain.CreateDomain(
                "TemporaryAppDomainForClientReflexionOnly" +
                System.Threading.Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture),
                null, appDomainSetup);
            temporaryAppDomain.Load(
                "ZALNETRO.ServiceModel.Framework");
            // The callback casts this value back to List<string>, so the sequence passed in must
            // be a List<string> or the scan fails with an InvalidCastException.
            temporaryAppDomain.SetData(_appDomainInfoAssembliesListToScan, assemblyFilesToScan);
            temporaryAppDomain.SetData(_appDomainInfoExplorer, explorer);
            // Runs synchronously in the temporary domain. When it returns, that domain's data
            // holds the two name dictionaries.
            temporaryAppDomain.DoCallBack(ScanDirectoryAndLoadAssembliesForReflexion);
            // Keys are protocol names and values are assembly full names, which cross the domain
            // boundary as strings instead of reflection-only Assembly objects.
            var contractsFileNames =
                (Dictionary<string, IEnumerable<string>>) temporaryAppDomain.GetData(_appDomainContractAssemblyNames);
            var contracts = new Dictionary<ProtocolType, IEnumerable<Assembly>>();
            foreach (var key in contractsFileNames.Keys)
            {
                var assemblyList = new List<Assembly>();
                foreach (var fileName in contractsFileNames[key])
                {
                    // A name that cannot be loaded into the current domain is skipped silently, so
                    // a protocol may end up with fewer assemblies, or none.
                    try
                    {
                        var assembly = Assembly.Load(fileName);
                        if (assembly != null)
                        {
                            assemblyList.Add(assembly);
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                var protocolType = default(ProtocolType);
                // Keys that do not parse as a ProtocolType (the parse is case-sensitive) are
                // dropped together with their assemblies; "WCFStandard" maps to
                // ProtocolType.WCFStandard.
                if (Enum.TryParse(key, out protocolType))
                {
                    contracts.Add(protocolType, assemblyList);
                }
            }

            assembliesList.Add("Contracts", contracts);
            var servicesFileNames =
                (Dictionary<string, IEnumerable<string>>) temporaryAppDomain.GetData(_appDomainServiceAssemblyNames);
            var services = new Dictionary<ProtocolType, IEnumerable<Assembly>>();
            foreach (var key in servicesFileNames.Keys)
            {
                var assemblyList = new List<Assembly>();
                foreach (var fileName in servicesFileNames[key])
                {
                    try
                    {
                        var assembly = Assembly.Load(fileName);
                        if (assembly != null)
                        {
                            assemblyList.Add(assembly);
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                var protocolType = default(ProtocolType);
                if (Enum.TryParse(key, out protocolType))
                {
                    services.Add(protocolType, assemblyList);
                }
            }

            assembliesList.Add("Services", services);
            // The unload is queued on the concurrent scheduler and not awaited, so the method
            // returns before the temporary domain is gone. The returned assemblies belong to the
            // current domain.
            _factory.StartNew(() => { AppDomain.Unload(temporaryAppDomain); });
            return assembliesList;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed.")]
        private void ScanDirectoryAndLoadAssembliesForReflexion()
        {
            // Runs inside the temporary domain. Dependencies of reflection-only loads are resolved
            // by AssemblyResolve, which also loads them reflection-only.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += AssemblyResolve;
            InitializerManager.Initialize();
            var assembliesList = (List<string>) AppDomain.CurrentDomain.GetData(_appDomainInfoAssembliesListToScan);
            var explorer = (ContractsAndServicesExplorer) AppDomain.CurrentDomain.GetData(_appDomainInfoExplorer);
            foreach (var assemblyFile in assembliesList)
            {
                try
                {
                    var name = Path.GetFileName(assemblyFile);
                    // A file whose name occurs in the location of an assembly already loaded here
                    // is skipped. The test is a substring match on the full path, so "Core.dll"
                    // also matches "...\MyCore.dll".
                    if (AppDomain.CurrentDomain.GetAssemblies().Any(ass => ass.Location.Contains(name)))
                    {
                        continue;
                    }

                    // The explorer's classification of each assembly is what GetContractAssemblies
                    // and GetServiceAssemblies return below.
                    var remoteAssembly = Assembly.ReflectionOnlyLoadFrom(assemblyFile);
                    explorer.ContainsContractsOrServices(remoteAssembly);
                }
                catch (BadImageFormatException
                ) // exception soulevée pour les dll non .net qui se trouve ss le rép bin en WCF
                {
                }
                catch (IOException)
                {
                    // An I/O failure is ignored only when the file no longer exists. Otherwise it
                    // is rethrown, ending the callback, so LoadAssemblies fails as well.
                    if (!File.Exists(assemblyFile))
                    {
                        continue;
                    }

                    throw;
                }
            }

            // Assemblies become full names so the result can be stored in domain data and read
            // from the calling domain.
            var contractsFileNamesDictionnary = new Dictionary<string, IEnumerable<string>>();
            var contracts = explorer.GetContractAssemblies();
            foreach (var key in contracts.Keys)
            {
                var fileNames = new List<string>();
                foreach (var assembly in contracts[key])
                {
                    fileNames.Add(assembly.FullName);
                }

                contractsFileNamesDictionnary.Add(key, fileNames);
            }

            AppDomain.CurrentDomain.SetData(_appDomainContractAssemblyNames, contractsFileNamesDictionnary);
            var servicesFileNamesDictionnary = new Dictionary<string, IEnumerable<string>>();
            var services = explorer.GetServiceAssemblies();
            foreach (var key in services.Keys)
            {
                var fileNames = new List<string>();
                foreach (var assembly in services[key])
                {
                    fileNames.Add(assembly.FullName);
                }

                servicesFileNamesDictionnary.Add(key, fileNames);
            }

            AppDomain.CurrentDomain.SetData(_appDomainServiceAssemblyNames, servicesFileNamesDictionnary);
        }

        /// <exclude />
        private Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return Assembly.ReflectionOnlyLoad(args.Name);
        }

        Dictionary<string, Dictionary<ProtocolType, IEnumerable<Assembly>>>
            IContractsAndServicesAssembliesLoader.LoadAssemblies(ContractsAndServicesExplorer explorer,
                IEnumerable<string> assemblyFilesToScan, string binPath)
        {
            return LoadAssemblies(explorer, assemblyFilesToScan, binPath);
        }

        bool IContractsAndServicesAssembliesLoader.IsAssemblyLoadedInTemporaryContext(Assembly assembly)
        {
            // True when the assembly is not among the current domain's loaded assemblies.
            // GetAssemblies does not list reflection-only loads, so those count as temporary.
            return !AppDomain.CurrentDomain.GetAssemblies().Contains(assembly);
        }
    }
}
