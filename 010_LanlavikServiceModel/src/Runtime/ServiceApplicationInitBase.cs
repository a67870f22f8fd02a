/*
 * Discovers and loads service-application assemblies in two passes through a temporary AppDomain.
 * In that domain, ScanDirectoryAndLoadAssembliesForReflexion loads the assemblies of the current
 * assembly's directory reflection-only, recording each one and reading [ServiceApplicationInit] to
 * choose a ServiceApplicationInitBase type. The caller's domain then creates that type, and its
 * LoadAssemblies runs back in the temporary domain to collect service registrations, backup
 * providers and the ServiceApplicationBase type name. Static fields are separate per AppDomain, so
 * values cross only through SetData/GetData under the string keys below. After copying, the domain
 * is unloaded, dependencies are injected and the application is started.
 */
using Lanlavik.Configuration;
using Lanlavik.Configuration.ExtensionMethods;
using Lanlavik.Data.Backup;
using Lanlavik.Diagnostics;
using Lanlavik.Diagnostics.Tracing;
using Lanlavik.IO;
using Lanlavik.Reflection;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Security.Policy;

namespace Lanlavik.ServiceModel.Runtime
{
    /// <summary>
    /// Needed because DoCallBack with an instance method marshals the instance into the temporary
    /// domain, which requires it to be serializable.
    /// </summary>
    [Serializable]
    internal class ServiceApplicationInitBase
    {
        /// <summary>
        /// These keys name the slots used with SetData/GetData; each value is written on one side
        /// of the domain boundary and read on the other.
        /// </summary>
        private const string _appDomainInfoServiceApplicationBaseAlmostFullName = "AppDomainInfo:ServiceApplicationBaseAFN";
        private const string _appDomainInfoServiceApplicationInitBaseAlmostFullName = "AppDomainInfo:ServiceApplicationInitBaseAFN";
        private const string _appDomainInfoRegisterServicesList = "AppDomainInfo:RegisterServicesList";
        private const string _appDomainInfoRegisterBackupList = "AppDomainInfo:RegisterBackupList";
        private const string _appDomainInfoRegisterBackupDefault = "AppDomainInfo:RegisterBackupDefault";
        private const string _appDomainInfoSetupProviderDefaultConfigFileName = "AppDomainInfo:SetupProvider.DefaultConfigFileName";
        private const string _appDomainInfoServiceApplicationAssemblyName = "AppDomainInfo:ServiceApplicationAssemblyName";

        /// <summary>
        /// Written by AssemblyFind inside the temporary domain, published there by SetData, then
        /// read back into the caller domain's copy of this field in InitServiceApplication.
        /// </summary>
        private static string _serviceApplicationInitBaseAlmostFullName = string.Empty;
        /// <summary>
        /// Copied into the temporary domain before scanning; when empty, every loaded assembly is
        /// searched for the ServiceApplicationBase subclass, otherwise only the assembly with
        /// exactly this simple name.
        /// </summary>
        private static string _serviceApplicationAssemblyName = string.Empty;
        private static readonly List<string> _assemblyIgnoreListForReflexion;
        /// <summary>
        /// Filled by AssemblyFind during the reflection-only scan and iterated by LoadAssemblies;
        /// both run in the temporary domain, so they share this list.
        /// </summary>
        private static readonly List<Assembly> _assemblyLoadedList;
        private static AssemblyLoadHelper _assemblyLoadHelperForServiceApplicationInitBase;
        private static AssemblyLoadHelper _assemblyLoadHelperForServiceApplicationBase;

        public static string ServiceApplicationAssemblyName
        {
            get
            {
                return _serviceApplicationAssemblyName;
            }
            set
            {
                _serviceApplicationAssemblyName = value;
            }
        }

        /// <summary>
        /// A static constructor runs once per AppDomain, so the temporary domain builds its own
        /// ignore list when the scan first touches the class.
        /// </summary>
        static ServiceApplicationInitBase()
        {
            _assemblyIgnoreListForReflexion = new List<string>();
            _assemblyLoadedList = new List<Assembly>();

            _assemblyIgnoreListForReflexion.Add("Application.EnvDev.dll");
            _assemblyIgnoreListForReflexion.Add("IW.dll");
            _assemblyIgnoreListForReflexion.Add("IW.Framework.dll");
            _assemblyIgnoreListForReflexion.Add("IW.Base.dll");
            _assemblyIgnoreListForReflexion.Add("IW.Base.Framework.dll");
            _assemblyIgnoreListForReflexion.Add("IP.dll");
            _assemblyIgnoreListForReflexion.Add("IP.Replication.dll");
            _assemblyIgnoreListForReflexion.Add("ScriptSQL.dll");
            _assemblyIgnoreListForReflexion.Add("IW.Runtime.InteropServices.dll");
            _assemblyIgnoreListForReflexion.Add("IW.Runtime.InteropServices.XmlSerializers.dll");
            _assemblyIgnoreListForReflexion.Add("iwuti370.dll");
            _assemblyIgnoreListForReflexion.Add("iwuti380.dll");
            _assemblyIgnoreListForReflexion.Add("IW.ITextSharp.dll");
            _assemblyIgnoreListForReflexion.Add("IW.GOLDEngine.dll");
            _assemblyIgnoreListForReflexion.Add("IW.AvalonEdit.dll");
            _assemblyIgnoreListForReflexion.Add("IW.Mail.dll");
            _assemblyIgnoreListForReflexion.Add("IW.WPFVisifire.Charts.dll");
            _assemblyIgnoreListForReflexion.Add("IW.WPFVisifire.Gauges.dll");
            _assemblyIgnoreListForReflexion.Add("MemoryAudit.Remote.dll");
            _assemblyIgnoreListForReflexion.Add("NativeReport.DLL");
            _assemblyIgnoreListForReflexion.Add("RibbonControlsLibrary.dll");
            _assemblyIgnoreListForReflexion.Add("IW.WPFToolkit.dll");
            _assemblyIgnoreListForReflexion.Add("Xceed.Wpf.Toolkit.dll");
            _assemblyIgnoreListForReflexion.Add("Newtonsoft.Json.dll");
            _assemblyIgnoreListForReflexion.Add("HtmlAgilityPack.dll");
            _assemblyIgnoreListForReflexion.Add("Owin.dll");
            _assemblyIgnoreListForReflexion.Add("Moq.dll");
            _assemblyIgnoreListForReflexion.Add("Castle.Core.dll");
            _assemblyIgnoreListForReflexion.Add("Test.IW.ServiceModel.Integration.NetCore.dll");
            _assemblyIgnoreListForReflexion.Add("IW.ServiceModel.Host.NetCore.dll");
            _assemblyIgnoreListForReflexion.Add("IW.ServiceModel.Controllers.NetCore.dll");
        }

        /// <summary>
        /// Returns false to exclude a file. The StartsWith checks ignore case, while the Contains
        /// checks are ordinal and case-sensitive. For example, "system.data.dll" is excluded, and
        /// "Foo.Web.Api.dll" is excluded. "Foo.Web.Test.dll" is kept because it also contains
        /// "Test".
        /// </summary>
        private static bool AssemblyFilterPredicate(string filePath)
        {
            string fileName = Path.GetFileName(filePath);

            if (fileName.StartsWith("Microsoft.", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (fileName.StartsWith("System.", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (fileName.StartsWith("GdPicture.", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (fileName.StartsWith("Telerik.", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (fileName.StartsWith("Syncfusion.", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // Has no trailing dot, so any file name beginning with these letters is excluded.
            if (fileName.StartsWith("Serilog", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (fileName.StartsWith("Renci.", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (fileName.StartsWith("Swashbuckle.", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (fileName.StartsWith("Marvin.JsonPatch", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // Has no trailing dot, so names such as "X.WindowsForms.dll" are excluded as well.
            if (fileName.Contains(".Windows"))
            {
                return false;
            }
            if (fileName.Contains(".QualityTools."))
            {
                return false;
            }
            if (fileName.Contains(".Res."))
            {
                return false;
            }
            if (fileName.Contains(".Themes."))
            {
                return false;
            }
            if (fileName.Contains(".Web.") && !fileName.Contains("Test"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reflection-only loads do not resolve their dependencies automatically, so each requested
        /// dependency is itself loaded reflection-only by display name.
        /// </summary>
        private static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string name = args.Name;
            // Any requested System.Net.Http version is rewritten to the single fixed identity
            // below before loading.
            if (args.Name.StartsWith("System.Net.Http,", StringComparison.OrdinalIgnoreCase))
            {
                name = "System.Net.Http, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
            }
            Assembly assembly = Assembly.ReflectionOnlyLoad(name);
            return assembly;
        }

        private static void ScanDirectoryAndLoadAssembliesForReflexion()
        {
            // Registered before any assembly is loaded so that dependencies met during the scan go
            // through AssemblyResolve.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += AssemblyResolve;

            string serviceApplicationBinDirectory = PathUtils.GetCurrentAssemblyPath();

            // Must exist before the scan because AssemblyFind reads it for every assembly
            // reported.
            _assemblyLoadHelperForServiceApplicationInitBase = new AssemblyLoadHelper(typeof(ServiceApplicationInitBase));
            _assemblyLoadHelperForServiceApplicationInitBase.LoadDirectoryAssembliesByReflexionForAction(serviceApplicationBinDirectory, _assemblyIgnoreListForReflexion, AssemblyFilterPredicate, AssemblyFind);

            // ServiceApplicationInitBaseAlmostFullName est affecté dans AssemblyFind
            AppDomain.CurrentDomain.SetData(_appDomainInfoServiceApplicationInitBaseAlmostFullName, _serviceApplicationInitBaseAlmostFullName);
        }

        /// <summary>
        /// Called once for each assembly loaded during the scan. Attributes are read through
        /// CustomAttributeData and matched by type full name because attribute instances cannot be
        /// created from reflection-only assemblies.
        /// </summary>
        private static void AssemblyFind(Assembly assembly)
        {
            _assemblyLoadedList.Add(assembly);

            IList<CustomAttributeData> attributesData = CustomAttributeData.GetCustomAttributes(assembly);
            CustomAttributeData serviceApplicationInitAttribute = attributesData.FirstOrDefault(attribute => string.Equals(attribute.Constructor.DeclaringType.FullName, typeof(ServiceApplicationInitAttribute).FullName, StringComparison.Ordinal));

            if (serviceApplicationInitAttribute != null)
            {
                // The first constructor argument is used as a type name looked up inside the same
                // assembly.
                Type serviceApplicationInitBaseTypeInAttribute = assembly.GetType(serviceApplicationInitAttribute.ConstructorArguments[0].Value.ToString());

                // When IsMostDerived returns true, the name of the helper's DerivedType replaces
                // any name recorded earlier. When it returns false with typeIsOk true, the earlier
                // choice stays.
                if (_assemblyLoadHelperForServiceApplicationInitBase.IsMostDerived(serviceApplicationInitBaseTypeInAttribute, out bool typeIsOk))
                {
                    _serviceApplicationInitBaseAlmostFullName = AssemblyUtils.GetAlmostFullName(_assemblyLoadHelperForServiceApplicationInitBase.DerivedType);
                }
                else if (!typeIsOk)
                {
                    throw new Exception("The class specified in the attribute [ServiceApplicationInit] is not type ServiceApplicationInitBase");
                }
            }
        }

        /// <summary>
        /// SetupProvider.DefaultConfigFileName and ServiceApplicationAssemblyName must be set
        /// before this call, because their values are copied into the temporary domain below.
        /// </summary>
        internal static void InitServiceApplication(TypeHost typeHost)
        {
            // Crée un domaine temporaire complet, pas seulement ReflectionOnly.
            // 1) Le chargement des assemblies en reflexion permet de contourner le changement de comportement depuis .NET Framework 4.5:
            // lorsqu'un type non loadable est rencontré : le chargement du type s'effectue maintenant (ie le typeloader itère sur toutes les assemblies ) en amont de l'execution de la méthode,
            // avant, dans .NET Framework 3.5:, une méthode contenant un type chargeable mais indisponible n'était pas appelée (pour les tests particulièrement)
            AppDomainSetup currentDomainSetupInformation = AppDomain.CurrentDomain.SetupInformation;
            // Makes the temporary domain probe the directory of the current assembly; the setup is
            // copied from the caller's domain.
            currentDomainSetupInformation.PrivateBinPath = PathUtils.GetCurrentAssemblyPath();
            currentDomainSetupInformation.ShadowCopyFiles = "false";
            AppDomain temporaryAppDomain = AppDomain.CreateDomain("TemporaryAppDomainForReflexionOnly", null, currentDomainSetupInformation);

            // Statics do not cross domains, so these two values are passed explicitly and read
            // back in OnBeforeLoadAssemblies.
            temporaryAppDomain.SetData(_appDomainInfoSetupProviderDefaultConfigFileName, SetupProvider.DefaultConfigFileName);
            temporaryAppDomain.SetData(_appDomainInfoServiceApplicationAssemblyName, ServiceApplicationAssemblyName);

            // Runs the reflection-only scan inside the temporary domain.
            temporaryAppDomain.DoCallBack(ScanDirectoryAndLoadAssembliesForReflexion);

            _serviceApplicationInitBaseAlmostFullName = (string)temporaryAppDomain.GetData(_appDomainInfoServiceApplicationInitBaseAlmostFullName);
            Type serviceApplicationInitType = Type.GetType(_serviceApplicationInitBaseAlmostFullName);
            // Created in the caller's domain from the name found by the scan, then copied into the
            // temporary domain by the next DoCallBack. There LoadAssemblies sees the static list
            // that the scan filled.
            ServiceApplicationInitBase serviceApplicationInitInstance = Activator.CreateInstance(serviceApplicationInitType) as ServiceApplicationInitBase;

            // Charger les assemblies en mémoire avec le vrai Assembly.Load, pas celui en ReflectionOnly, et exécuter la méthode de recherche des informations de configuration
            temporaryAppDomain.DoCallBack(serviceApplicationInitInstance.LoadAssemblies);
            // Copier les informations de registers
            OnUnloadingTemporaryAppDomain(temporaryAppDomain);
            // Unload du AppDomain temporaire.
            AppDomain.Unload(temporaryAppDomain);

            // Injecter les services trouvés
            AssemblyLoaderForDependencyInjection.InjectServerDependencies();

            // Démarrage de l'application de service
            ServiceApplicationBase.Instance.Start(typeHost);
        }

        /// <summary>
        /// Only forwards to the running ServiceApplicationBase instance.
        /// </summary>
        internal static void StopServiceApplication(TypeHost typeHost)
        {
            ServiceApplicationBase.Instance.Stop(typeHost);
        }

        /// <summary>
        /// Runs inside the temporary domain, in the order setup, per-assembly registration, then
        /// publication of results. A ReflectionTypeLoadException skips just that assembly and the
        /// loop continues. A FileNotFoundException is rethrown, which ends the loop before
        /// OnAfterLoadAssemblies publishes anything.
        /// </summary>
        private void LoadAssemblies()
        {
            OnBeforeLoadAssemblies();

            foreach (Assembly assembly in _assemblyLoadedList)
            {
                try
                {
                    IList<CustomAttributeData> attributesData = CustomAttributeData.GetCustomAttributes(assembly);
                    OnLoadAssembly(assembly, attributesData);
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // Un type ne peut pas être chargé (dépend d'un autre assembly toujours pas chargé). 
                    // L'algorithme 'ScanDirectoryAndLoadAssembliesForReflexion' ne garanti pas l'ordre de chargement
                    Trace.WriteLine("ServiceApplicationInitBase.LoadAssemblies - Assembly : " + assembly.FullName + " - Missing dependencies for reflexion (" + ex.LoaderExceptions[0].Message.ToString(), TraceLevel.Error);
                    Trace.Write(ex);
                }
                catch (FileNotFoundException ex)
                {
                    // Le chargement ne sera pas possible de toute façon d'où le Throw pour sortir de la méthode
                    Trace.WriteLine("ServiceApplicationInitBase.LoadAssemblies - FileNotFoundException au chargement de l'assembly " + assembly.GetName().Name, TraceLevel.Error);
                    Trace.Write(ex);
                    throw;
                }
            }

            // Publishes results only after every assembly has been processed.
            OnAfterLoadAssemblies();
        }

        /// <summary>
        /// Restores the values the caller stored, then sets up tracing. The plain-text listener is
        /// created when EnablePlainTextNotifications is unset or true, and skipped when it is
        /// false. The Serilog listener is always created. It also resets the service list and
        /// default backup id; RegisterClassList is not reset here.
        /// </summary>
        private static void OnBeforeLoadAssemblies()
        {
            // Helper used by OnLoadAssembly to look for the ServiceApplicationBase subclass.
            _assemblyLoadHelperForServiceApplicationBase = new AssemblyLoadHelper(typeof(ServiceApplicationBase));

            SetupProvider.DefaultConfigFileName = (string)AppDomain.CurrentDomain.GetData(_appDomainInfoSetupProviderDefaultConfigFileName);
            ServiceApplicationAssemblyName = (string)AppDomain.CurrentDomain.GetData(_appDomainInfoServiceApplicationAssemblyName);

            if (!SetupParameters.Default.Diagnostic.EnablePlainTextNotifications.HasValue || SetupParameters.Default.Diagnostic.EnablePlainTextNotifications.Value)
            {
                string fileName = Path.Combine(SetupParameters.Default.Service.GetServicesParamsDirectoryAbsolutePath(), "ErrLogService.isa");
                TraceListenersInitializeHelper.InitializePlainTextListerner(fileName);
            }

            TraceListenersInitializeHelper.InitializeSerilogtraceListerner(Path.Combine(SetupParameters.Default.Service.GetServicesParamsDirectoryAbsolutePath(), SerilogTraceListener.FileNameService));

            AssemblyServicesAttribute.RegisterServicesList = new List<RegisterClassInfo>();
            BackupRegisterAttribute.IdDefaultProvider = string.Empty;
        }

        /// <summary>
        /// Each value is copied across the domain boundary when the caller reads it with GetData,
        /// so the published list and dictionary must be serializable.
        /// </summary>
        private static void OnAfterLoadAssemblies()
        {
            AppDomain.CurrentDomain.SetData(_appDomainInfoRegisterServicesList, AssemblyServicesAttribute.RegisterServicesList);
            AppDomain.CurrentDomain.SetData(_appDomainInfoRegisterBackupList, BackupRegisterAttribute.RegisterClassList);
            AppDomain.CurrentDomain.SetData(_appDomainInfoRegisterBackupDefault, BackupRegisterAttribute.IdDefaultProvider);
            AppDomain.CurrentDomain.SetData(_appDomainInfoServiceApplicationBaseAlmostFullName, ServiceApplicationBase.ServiceApplicationBaseAlmostFullName);
        }

        /// <summary>
        /// With ServiceApplicationAssemblyName "Svc", only the assembly named "Svc" is searched for
        /// the ServiceApplicationBase subclass. With an empty name every assembly is searched, and
        /// each true result from FindDerivedType overwrites the recorded name.
        /// </summary>
        private void OnLoadAssembly(Assembly assembly, IList<CustomAttributeData> attributesData)
        {
            if ((string.IsNullOrEmpty(ServiceApplicationAssemblyName)) || (string.Equals(assembly.GetName().Name, ServiceApplicationAssemblyName, StringComparison.Ordinal)))
            {
                // Identifier la sous-classe 'réelle' de ServiceApplicationBase
                if (_assemblyLoadHelperForServiceApplicationBase.FindDerivedType(assembly))
                {
                    ServiceApplicationBase.ServiceApplicationBaseAlmostFullName = AssemblyUtils.GetAlmostFullName(_assemblyLoadHelperForServiceApplicationBase.DerivedType);
                }
            }

            // Services and backup providers are registered for every assembly, whatever the name
            // filter above decided.
            RegisterServices(assembly, attributesData);
            RegisterBackupProvider(assembly, attributesData);
        }

        /// <summary>
        /// Must run before AppDomain.Unload, since the temporary domain's data cannot be read once
        /// it is unloaded. The service list is replaced as a whole. Backup entries are added to the
        /// caller's existing RegisterClassList.
        /// </summary>
        private static void OnUnloadingTemporaryAppDomain(AppDomain temporaryAppDomain)
        {
            // Alimenter les collections :
            //      la liste AssemblyServicesAttribute.RegisterServicesList
            AssemblyServicesAttribute.RegisterServicesList = (List<RegisterClassInfo>)temporaryAppDomain.GetData(_appDomainInfoRegisterServicesList);

            foreach (var keyValuePairName in (Dictionary<string, string>)temporaryAppDomain.GetData(_appDomainInfoRegisterBackupList))
            {
                BackupRegisterAttribute.RegisterClassList.Add(keyValuePairName.Key, keyValuePairName.Value);
            }

            BackupRegisterAttribute.IdDefaultProvider = temporaryAppDomain.GetData(_appDomainInfoRegisterBackupDefault).ToString();

            ServiceApplicationBase.ServiceApplicationBaseAlmostFullName = (string)temporaryAppDomain.GetData(_appDomainInfoServiceApplicationBaseAlmostFullName);
        }

        /// <summary>
        /// Enregistre les types d'une assembly marquée [AssemblyServices] dans AssemblyServicesAttribute.RegisterServicesList
        /// </summary>
        internal static void RegisterServices(Assembly assembly, IList<CustomAttributeData> attributesData)
        {
            // Alimenter la collection AssemblyServicesAttribute.RegisterServicesList
            if (attributesData.FirstOrDefault(attribute => string.Equals(attribute.Constructor.DeclaringType.FullName, typeof(AssemblyServicesAttribute).FullName, StringComparison.Ordinal)) != null)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    var registerClassInfo = new RegisterClassInfo();
                    registerClassInfo.AlmostFullNameType = AssemblyUtils.GetAlmostFullName(type);
                    registerClassInfo.FullNameType = type.FullName;

                    if (!AssemblyServicesAttribute.RegisterServicesList.Contains(registerClassInfo))
                    {
                        AssemblyServicesAttribute.RegisterServicesList.Add(registerClassInfo);
                    }
                }
            }
        }

        /// <summary>
        /// For each type carrying [BackupRegister], maps the first constructor argument to the
        /// type's almost full name. If a second argument parses as true, that key becomes
        /// IdDefaultProvider. For example, ("A", true) sets RegisterClassList["A"] and
        /// IdDefaultProvider "A", and a later type marked true overwrites the default.
        /// </summary>
        private void RegisterBackupProvider(Assembly assembly, IList<CustomAttributeData> attributesData)
        {
            // Alimenter le dictionnaire RegisterClassList des types marqués [BackupRegister]
            foreach (Type type in assembly.GetTypes())
            {
                IList<CustomAttributeData> attributesBackupProvider = CustomAttributeData.GetCustomAttributes(type);
                CustomAttributeData backupRegisterAttribute = attributesBackupProvider.FirstOrDefault(attribute => string.Equals(attribute.Constructor.DeclaringType.FullName, typeof(BackupRegisterAttribute).FullName, StringComparison.Ordinal));
                if (backupRegisterAttribute != null)
                {
                    BackupRegisterAttribute.RegisterClassList.Add(backupRegisterAttribute.ConstructorArguments[0].Value.ToString(), AssemblyUtils.GetAlmostFullName(type));

                    if (backupRegisterAttribute.ConstructorArguments.Count > 1)
                    {
                        bool defaultProvider = false;
                        // A boolean argument's ToString gives "True" or "False", which
                        // bool.TryParse accepts; a value that does not parse leaves the default
                        // unchanged.
                        if (bool.TryParse(backupRegisterAttribute.ConstructorArguments[1].Value.ToString(), out defaultProvider) && defaultProvider)
                        {
                            BackupRegisterAttribute.IdDefaultProvider = backupRegisterAttribute.ConstructorArguments[0].Value.ToString();
                        }
                    }
                }
            }
        }
    }
}
