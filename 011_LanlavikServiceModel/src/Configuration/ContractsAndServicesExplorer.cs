/*
 * Finds the assemblies that hold contracts and services, handing the work to one custom explorer
 * per protocol type, obtained from ConfigurationDispatcher. Explore reads each explorer's saved
 * list of contract assemblies and scans the DLLs in ClientContractsPath when any list is missing
 * or empty. It loads the files through the assemblies loader, fills each explorer with contract
 * then service assemblies, writes the lists back, and then identifies contracts and services. A
 * static Instance holds either an explicitly set explorer or a default that is explored lazily.
 * Other queries, such as implementation-type lookup and proxy generation, go to the explorers
 * through InvokeForEachProtocolType.
 */
using Lanlavik.Diagnostics;
using Lanlavik.IO;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// The explorer list is NonSerialized and rebuilt in OnDeserialized, and static fields are
    /// never part of the serialized state.
    /// </summary>
    [Serializable]
    internal class ContractsAndServicesExplorer
    {
        #region Static

        /// <summary>
        /// Default explorer with no client contracts path, built on first use and then reused
        /// whenever no explicit instance is set, including after SetClientContractsPath(null).
        /// </summary>
        private static ContractsAndServicesExplorer _defaultInstance;
        /// <summary>
        /// Explicit explorer installed by SetClientContractsPath; null means Instance falls back to
        /// the default.
        /// </summary>
        private static ContractsAndServicesExplorer _instance;

        [NonSerialized]
        private IEnumerable<CustomContractsAndServicesExplorer> _customContractsAndServicesExplorers;

        internal static ContractsAndServicesExplorer Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The first read with nothing set builds and explores the default, so that
                    // read can trigger a full directory scan.
                    if (_defaultInstance == null)
                    {
                        _defaultInstance = new ContractsAndServicesExplorer(null, false);
                        _defaultInstance.Explore();
                    }
                    return _defaultInstance;
                }
                else
                    return _instance;
            }

            private set
            {
                if (_instance != value)
                {
                    _instance = value;
                }
            }
        }
        private static IContractsAndServicesAssembliesLoader _defaultContractsAndServicesAssembliesLoader;

        #endregion Static

        private IContractsAndServicesAssembliesLoader _contractsAndServicesAssembliesLoader;
          
        /// <summary>
        /// A per-instance loader takes precedence; otherwise the static default registered through
        /// RegisterDefaultContractsAndServicesAssembliesLoader is used, and with neither set any
        /// read throws InvalidOperationException, which makes Explore fail.
        /// </summary>
        internal IContractsAndServicesAssembliesLoader ContractsAndServicesAssembliesLoader
        {
            get
            {
                if (_contractsAndServicesAssembliesLoader == null)
                {
                    if (_defaultContractsAndServicesAssembliesLoader == null)
                    {
                        throw new InvalidOperationException("This ContractsAndServicesExplorer must register a default IContractsAndServicesAssembliesLoader !");
                    }
                    return _defaultContractsAndServicesAssembliesLoader;
                }
                else
                    return _contractsAndServicesAssembliesLoader;
            }
            set
            {
                if (_contractsAndServicesAssembliesLoader != value)
                {
                    _contractsAndServicesAssembliesLoader = value;
                }
            }
        }

        /// <summary>
        /// Returns the explorer registered for the given protocol, or null when there is none.
        /// </summary>
        internal CustomContractsAndServicesExplorer this[ProtocolType protocolType] => _customContractsAndServicesExplorers.
                                                                                             FirstOrDefault(explorer => explorer.ProtocolType == protocolType);

        /// <summary>
        /// Visits explorers in list order and stops at the first callback that returns false; every
        /// caller here returns true except GetImplementationType, which stops once a type is found.
        /// </summary>
        private void InvokeForEachProtocolType(Func<CustomContractsAndServicesExplorer, bool> forEachAction)
        {
            foreach (CustomContractsAndServicesExplorer explorer in _customContractsAndServicesExplorers)
            {
                if (!forEachAction.Invoke(explorer)) //Break the foreach loop if the forEachAction returns false
                    break;
            }
        }

        /// <summary>
        /// Empty means the ClientContractsPath getter substitutes the current assembly path.
        /// </summary>
        private string _clientContractsPath = "";
        /// <summary>
        /// Serializes the scan-and-load step of Explore between threads sharing this explorer.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Re-entrancy flag for Explore, reset in its finally block.
        /// </summary>
        private bool _isExploring = false;

        /// <summary>
        /// The path is set before Explore runs, because reading the saved lists and scanning both
        /// use ClientContractsPath; each explorer receives this instance, and passing false leaves
        /// exploration to the caller, as the default Instance does.
        /// </summary>
        internal ContractsAndServicesExplorer(string clientContractsPath, bool shouldExplore = true)
        {
            ClientContractsPath = clientContractsPath;
            _customContractsAndServicesExplorers = ConfigurationDispatcher.GetCustomContractsAndServicesExplorerList(this);
            if (shouldExplore)
            {
                Explore();
            }
        }

        /// <summary>
        /// Sets the process-wide fallback loader for every explorer without its own, so it must be
        /// registered before the first Explore, including the first read of Instance.
        /// </summary>
        internal static void RegisterDefaultContractsAndServicesAssembliesLoader(IContractsAndServicesAssembliesLoader loader)
        {
            _defaultContractsAndServicesAssembliesLoader = loader;
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            _customContractsAndServicesExplorers = ConfigurationDispatcher.GetCustomContractsAndServicesExplorerList(this);
        }

        /// <summary>
        /// Null or empty clears the explicit instance so Instance returns the default again; any
        /// other path builds and explores a new explorer immediately, replacing the previous one.
        /// </summary>
        internal static void SetClientContractsPath(string clientContractsPath)
        {
            if (string.IsNullOrEmpty(clientContractsPath))
            {
                Instance = null;
            }
            else
            {
                Instance = new ContractsAndServicesExplorer(clientContractsPath);
            }
        }

        /// <summary>
        /// Forwards the assembly to every explorer; nothing is collected or returned.
        /// </summary>
        internal void ContainsContractsOrServices(Assembly assembly)
        {
            InvokeForEachProtocolType((explorer) =>
                               { explorer.ContainsContractsOrServices(assembly); return true; }
           );
        }

        private void AddCustomContractAssemblies()
        {
            InvokeForEachProtocolType((explorer) =>
                               { explorer.AddCustomContractAssemblies(); return true; }
           );
        }

        /// <summary>
        /// Maps the protocol name, from ProtocolType.ToString(), to that explorer's contract
        /// assemblies; explorers returning null are left out, and two explorers with the same
        /// protocol would make Add throw.
        /// </summary>
        internal Dictionary<string, IEnumerable<Assembly>> GetContractAssemblies()
        {
            Dictionary<string, IEnumerable<Assembly>> result = new Dictionary<string, IEnumerable<Assembly>>();
            InvokeForEachProtocolType((explorer) =>
                               {
                                   IEnumerable<Assembly> explorerResult = explorer.GetContractAssemblies();
                                   if (explorerResult != null)
                                   {
                                       result.Add(explorer.ProtocolType.ToString(), explorerResult);
                                   }
                                   return true;
                               }
           );
            return result;
        }

        /// <summary>
        /// Same shape as GetContractAssemblies, for service assemblies.
        /// </summary>
        internal Dictionary<string, IEnumerable<Assembly>> GetServiceAssemblies()
        {
            Dictionary<string, IEnumerable<Assembly>> result = new Dictionary<string, IEnumerable<Assembly>>();
            InvokeForEachProtocolType((explorer) =>
                               {
                                   IEnumerable<Assembly> explorerResult = explorer.GetServiceAssemblies();
                                   if (explorerResult != null)
                                   {
                                       result.Add(explorer.ProtocolType.ToString(), explorerResult);
                                   }
                                   return true;
                               }
           );
            return result;
        }

        /// <summary>
        /// Without StandardParameters nothing is read, and the empty result makes Explore scan the
        /// directory; otherwise each explorer reads its list from ClientContractsPath, and null
        /// lists are omitted so they count as missing.
        /// </summary>
        private Dictionary<ProtocolType, IEnumerable<string>> ReadContractAssembliesFiles()
        {
            Dictionary<ProtocolType, IEnumerable<string>> result = new Dictionary<ProtocolType, IEnumerable<string>>();
            if (StandardServiceParametersBase.StandardParameters != null)
            {
                InvokeForEachProtocolType((explorer) =>
                                   {
                                       IEnumerable<string> explorerResult = explorer.ReadContractAssembliesFile(ClientContractsPath);
                                       if (explorerResult != null)
                                       {
                                           result.Add(explorer.ProtocolType, explorerResult);
                                       }
                                       return true;
                                   }
               );
            }
            return result;
        }

        /// <summary>
        /// Nothing is written when StandardParameters is null, matching
        /// ReadContractAssembliesFiles.
        /// </summary>
        private void WriteContractAssembliesFiles()
        {
            if (StandardServiceParametersBase.StandardParameters != null)
            {
                InvokeForEachProtocolType((explorer) =>
                                   {
                                       explorer.WriteContractAssembliesFile(ClientContractsPath);
                                       return true;
                                   }
                   );
            }
        }

        /// <summary>
        /// Explorers whose protocol has no entry in the loaded map are not called.
        /// </summary>
        private void FillContractAssembliesFrom(Dictionary<ProtocolType, IEnumerable<Assembly>> assembliesFiles)
        {
            InvokeForEachProtocolType((explorer) =>
                               {
                                   if (assembliesFiles.ContainsKey(explorer.ProtocolType))
                                   {
                                       explorer.FillContractAssembliesFrom(assembliesFiles[explorer.ProtocolType]);
                                   }
                                   return true;
                               }
           );
        }

        /// <summary>
        /// Same rule as FillContractAssembliesFrom, for service assemblies.
        /// </summary>
        private void FillServiceAssembliesFrom(Dictionary<ProtocolType, IEnumerable<Assembly>> assembliesFiles)
        {
            InvokeForEachProtocolType((explorer) =>
                               {
                                   if (assembliesFiles.ContainsKey(explorer.ProtocolType))
                                   {
                                       explorer.FillServiceAssembliesFrom(assembliesFiles[explorer.ProtocolType]);
                                   }
                                   return true;
                               }
           );
        }

        private void IdentifyContracts()
        {
            InvokeForEachProtocolType((explorer) =>
                               {
                                   explorer.IdentifyContracts();
                                   return true;
                               }
           );
        }

        private void IdentifyServices()
        {
            InvokeForEachProtocolType((explorer) =>
                               {
                                   explorer.IdentifyServices();
                                   return true;
                               }
           );
        }

        /// <summary>
        /// Asks explorers in order and returns the first non-null type, or null if no explorer
        /// resolves the name.
        /// </summary>
        internal Type GetImplementationType(string implementationTypeName)
        {
            Type implementationType = null;
            InvokeForEachProtocolType((explorer) =>
                               {
                                   implementationType = explorer.GetImplementationType(implementationTypeName);
                                   return implementationType == null;//Stop if we find it!
                               }
           );
            return implementationType;
        }

        internal string ClientContractsPath
        {
            get
            {
                // The fallback is computed on every read rather than stored, so an empty path
                // always follows PathUtils.GetCurrentAssemblyPath().
                if (string.IsNullOrEmpty(_clientContractsPath))
                {
                    return PathUtils.GetCurrentAssemblyPath();
                }
                else
                {
                    return _clientContractsPath;
                }
            }
            private set
            {
                _clientContractsPath = value;
            }
        }

        /// <summary>
        /// Collects file-name patterns to exclude from the scan: the configured
        /// LibrariesWithoutContracts when StandardParameters and that list exist, followed by
        /// whatever AddLanlavikNetLibrariesWithoutContracts puts into the same collection.
        /// </summary>
        private IEnumerable<string> BuildLibrariesWithoutContracts()
        {
            System.Collections.ObjectModel.Collection<string> result = new System.Collections.ObjectModel.Collection<string>();

            if (StandardServiceParametersBase.StandardParameters?.LibrariesWithoutContracts != null)
            {
                foreach (string librariesWithoutContract in StandardServiceParametersBase.StandardParameters.LibrariesWithoutContracts)
                {
                    result.Add(librariesWithoutContract);
                }
            }

            ServiceProvider.AddLanlavikNetLibrariesWithoutContracts(result);

            return result;
        }

        private void Explore()
        {
            if (_isExploring)//Avoid stack overflow because in WCF, trace can be a remote call, so the WCF exploration can be recursive!
            {
                return;
            }
            try
            {
                _isExploring = true;

                // Lower-cased, de-duplicated list of files passed to the loader.
                var filesToScan = new List<string>();

                var fileGenerated = false;
                Dictionary<ProtocolType, IEnumerable<string>> assembliesFileContent = ReadContractAssembliesFiles();
                // A protocol with no saved list forces a directory scan.
                if (_customContractsAndServicesExplorers.Any(explorer => !assembliesFileContent.ContainsKey(explorer.ProtocolType)))
                {
                    fileGenerated = true;
                }
                // An empty map, for example when StandardParameters is null, also forces a scan.
                if (!assembliesFileContent.Any())
                {
                    fileGenerated = true;
                }
                else
                {
                    foreach (ProtocolType key in assembliesFileContent.Keys)
                    {
                        // A null or empty list for one protocol forces a scan, while the files
                        // saved for the other protocols are still kept.
                        if (assembliesFileContent[key] == null || !assembliesFileContent[key].Any())
                        {
                            fileGenerated = true;
                        }
                        else
                        {
                            foreach (string file in assembliesFileContent[key])
                            {
                                // Lower-casing makes de-duplication case-insensitive; for example,
                                // lists ["A.dll"] and ["a.DLL"] for two protocols give the single
                                // entry "a.dll".
                                string lowerFile = file.ToLowerInvariant();
                                if (!filesToScan.Contains(lowerFile))
                                {
                                    filesToScan.Add(lowerFile);
                                }
                            }
                        }
                    }
                }
                // Only scanning and loading run under _lock; reading the lists, writing them and
                // identification run outside it.
                lock (_lock)
                {
                    if (fileGenerated)
                    {
                        // Directory results are merged into the saved files rather than replacing
                        // them, and are lower-cased too so an already listed file is not added
                        // twice.
                        foreach (var fileToScan in GetAssemblyFilesToScan())
                        {
                            var lowerFileToScan = fileToScan.ToLowerInvariant();
                            if (!filesToScan.Contains(lowerFileToScan))
                            {
                                filesToScan.Add(lowerFileToScan);
                            }
                        }
                    }
                    // Runs even when filesToScan is empty.
                    ScanContractsAndServicesAssemblies(filesToScan);
                }

                // The lists are written after the scan, so a list regenerated from the directory
                // is handed to each explorer to write.
                WriteContractAssembliesFiles();

                // Identification runs only after the explorers have been filled with contract and
                // service assemblies, and contracts are identified before services.
                IdentifyContracts();
                IdentifyServices();
            }
            finally
            {
                _isExploring = false;
            }
        }

        /// <summary>
        /// Returns the full paths of the top-level *.dll files in ClientContractsPath, minus those
        /// matching an exclusion pattern; for example, pattern "Foo.*.dll" with Foo.Core.dll and
        /// Bar.dll present yields only Bar.dll's path.
        /// </summary>
        private IEnumerable<string> GetAssemblyFilesToScan()
        {
           
            #region Add libraries without contracts
            List<string> fullyQualifiedResult = new List<string>();
            List<string> libraryfullyQualifiedPath = new List<string>();
            foreach (string librarieWithoutContract in BuildLibrariesWithoutContracts())
            {
                // Each pattern is matched in the top directory only, and Directory.GetFiles throws
                // if ClientContractsPath does not exist.
                foreach (string file in Directory.GetFiles(ClientContractsPath, librarieWithoutContract, SearchOption.TopDirectoryOnly))
                {
                    libraryfullyQualifiedPath.Add(file);
                }
            }
            #endregion Add libraries without contracts

            #region Add libraries with contracts
            foreach (string contractFile in Directory.GetFiles(ClientContractsPath, "*.dll").ToList())
            {
                // An exact string comparison works because both lists come from Directory.GetFiles
                // on the same path.
                if (!libraryfullyQualifiedPath.Contains(contractFile))
                {
                    fullyQualifiedResult.Add(contractFile);
                }
            }

            #endregion Add libraries with contracts
            return fullyQualifiedResult;
        }

        private void ScanContractsAndServicesAssemblies(IEnumerable<string> assemblyFilesToScan)
        {
            // The loader returns maps keyed "Contracts" and "Services", and a missing key throws
            // KeyNotFoundException.
            Dictionary<string, Dictionary<ProtocolType, IEnumerable<Assembly>>> assemblies = ContractsAndServicesAssembliesLoader.LoadAssemblies(this, assemblyFilesToScan, ClientContractsPath);
            FillContractAssembliesFrom(assemblies["Contracts"]);
            // Custom contract assemblies are added after the loaded contract assemblies are filled
            // and before services are filled.
            AddCustomContractAssemblies();
            FillServiceAssembliesFrom(assemblies["Services"]);
        }

        /// <summary>
        /// Passes the namespace through every explorer in order, each receiving the previous
        /// explorer's output, so every protocol can add its proxy to the same namespace.
        /// </summary>
        internal NamespaceDeclarationSyntax GenerateProxyType(Type contractType, NamespaceDeclarationSyntax typeNamespace)
        {
            NamespaceDeclarationSyntax result = typeNamespace;
            InvokeForEachProtocolType((explorer) =>
                               {
                                   result = explorer.GenerateProxyType(contractType, result);
                                   return true;
                               }
           );
            return result;
        }
    }
}
