/*
 * Finds, by reflection over files in WebConstants.WebApiDirectoryPath, the Web API base type and
 * the project assembly holding a type derived from it, and caches both in static fields.
 * ProjectAssemblyName and DerivedType first use values passed through the logical CallContext and
 * fall back to a directory scan. The scan builds an AssemblyLoadHelper around the base type and
 * filters files by name. RegisterWebApiProjectMainAssembly then records the assembly name and
 * derived type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Text;
using Lanlavik.Data;
using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel;

namespace Lanlavik.ServiceModel.WebApi
{
    /// <summary>
    /// Load Helper for Web Api
    /// </summary>
    internal static class WebApiLoadHelper
    {
        private static Type _baseType = null;

        internal static Type WebApiBaseType
        {
            get
            {
                // A null result is not cached, so while no base type is found, every access
                // rescans the directory.
                if (_baseType == null)
                {
                    ScanDirectoryForWebApiApplicationBaseType();
                }

                return _baseType;
            }
        }

        private static string _projectAssemblyName = string.Empty;

        internal static string ProjectAssemblyName
        {
            get
            {
                // Lookup order is the field, then the CallContext value set by
                // WebHostManager.RegisterStartingInfo, then a scan that sets the field through
                // RegisterWebApiProjectMainAssembly. If none succeeds, the result stays empty or
                // null.
                if (string.IsNullOrEmpty(_projectAssemblyName))
                {
                    _projectAssemblyName = (string)CallContext.LogicalGetData("WebApiLoadHelper.ProjectAssemblyName");
                }

                if (string.IsNullOrEmpty(_projectAssemblyName))
                {
                    ScanDirectoryForWebApiProjectMainAssembly();
                }

                return _projectAssemblyName;
            }
            set { _projectAssemblyName = value; }
        }

        private static Type _derivedType = null;

        internal static Type DerivedType
        {
            get
            {
                // A type already loaded is kept; the directory is scanned only when no project
                // assembly is named.
                if (ProjectAssemblyName != null)
                {
                    // Reading ProjectAssemblyName may itself run a scan that sets _derivedType, so
                    // this can succeed on first access.
                    if (_derivedType != null)
                    {
                        return _derivedType;
                    }

                    try
                    {
                        string startingType = (string)CallContext.LogicalGetData("WebApiLoadHelper.StartingType");
                        // An empty ProjectAssemblyName, a null starting type or a failed load
                        // throws and is logged below, leaving _derivedType null. A type name
                        // missing from the assembly makes GetType return null with no log entry.
                        _derivedType = System.Reflection.Assembly.Load(ProjectAssemblyName).GetType(startingType);
                    }
                    catch
                    {
                        StringBuilder message = new StringBuilder();
                        message.AppendLine("WebApiLoadHelper :\u00A0Le montage des points d’accès WebApi via déclaration a échoué. Vérifiez le nom du type, celui de l'assembly, et la présence de la dll dans le répertoire d’installation.");
                        message.AppendLine("Nom de l’assembly : " + ProjectAssemblyName);
                        message.AppendLine("Nom de la classe de démarrage : " + (string)CallContext.LogicalGetData("WebApiLoadHelper.StartingType"));
                        Trace.Write(message.ToString(), TraceLevel.Error);
                    }
                }
                else
                {
                    ScanDirectoryForWebApiProjectMainAssembly();
                }

                return _derivedType;
            }
        }

        private static void ScanDirectoryForWebApiApplicationBaseType()
        {
            // Attached only during the scan so that dependencies resolve from the Web API
            // directory. The finally removes it even when loading throws.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            try
            {
                string directoryPath = WebConstants.WebApiDirectoryPath;
                //Recherche si un fichier se nomme "IP.Web.Http.dll" dans le répertoire de base
                string[] progicielfile = Directory.GetFiles(directoryPath, "IP.Web.Http.dll");

                foreach (var item in progicielfile)
                {
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(item);

                    _baseType = assembly.GetType("Lanlavik.Progiciel.Web.Http.WebApiApplication");
                }
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            }
        }

        private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Keeps the simple name: "Foo.Core, Culture=neutral" becomes "Foo.Core.dll", loaded
            // from the directory's full path.
            string assemblyName = args.Name.Split(',')[0] + ".dll";
            string directoryPath = WebConstants.WebApiDirectoryPath;
            directoryPath = Path.GetFullPath(directoryPath);
            System.Reflection.Assembly assemblie = System.Reflection.Assembly.LoadFrom(Path.Combine(directoryPath, assemblyName));
            return assemblie;
        }

        private static void ScanDirectoryForWebApiProjectMainAssembly()
        {
            // Clears any earlier derived type. The helper goes in a static field that
            // RegisterWebApiProjectMainAssembly reads, so it must exist before the callback runs.
            // Creating it reads WebApiBaseType, which can trigger the base-type scan.
            _derivedType = null;
            _assemblyLoaderHelper = new AssemblyLoadHelper(WebApiBaseType);
            // La liste des types déclarés dans les assemblies ou sera recherchée une classe dérivant
            // du type de base WebApiBaseType
            _assemblyLoaderHelper.LoadDirectoryAssembliesByReflexionForAction(WebConstants.WebApiDirectoryPath, new List<string>(), AssemblyFilterPredicate, RegisterWebApiProjectMainAssembly);
        }

        /// <summary>
        /// Keeps names containing ".Web" in that exact casing and not starting with "System." or
        /// "Microsoft." in any casing. For example, "Acme.Web.Api.dll" passes, but "acme.web.dll"
        /// does not.
        /// </summary>
        private static bool AssemblyFilterPredicate(string filePath)
        {
            string fileName = Path.GetFileName(filePath);
            // On ne loade pas les assemblies de .net  ou microsoft
            if (fileName.StartsWith("System.", StringComparison.OrdinalIgnoreCase) || fileName.StartsWith("Microsoft.", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            else if (fileName.Contains(".Web"))
            {
                return true;
            }

            return false;
        }

        private static AssemblyLoadHelper _assemblyLoaderHelper = null;

        private static void RegisterWebApiProjectMainAssembly(System.Reflection.Assembly assembly)
        {
            string assemblyName = assembly.GetName().Name;
            string path = Path.Combine(WebConstants.WebApiDirectoryPath, assemblyName + ".dll");
            // Load de l'assembly en mode réflexion
            System.Reflection.Assembly loadedAssembly = System.Reflection.Assembly.LoadFrom(path);

            if (_assemblyLoaderHelper.FindDerivedType(loadedAssembly))
            {
                _projectAssemblyName = assemblyName;
                _derivedType = _assemblyLoaderHelper.DerivedType;
            }
        }
    }
}
