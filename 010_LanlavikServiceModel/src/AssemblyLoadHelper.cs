/*
 * Scans the top level of a directory for DLLs, loads each one reflection-only, and passes it to a
 * caller-supplied action. It can also pick the most derived subclass of a given base type. The
 * load method records the directory and hooks both AppDomain resolve events, so that dependencies
 * are looked up in that directory. It unhooks them when the scan ends. FindDerivedType feeds each
 * type of an assembly to IsMostDerived, whose DerivedType and _inheritedLevelMax persist across
 * calls, so the deepest subclass over every assembly checked on one instance wins.
 */
namespace Lanlavik.ServiceModel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Lanlavik.Diagnostics;

    /// <summary>
    /// Permet de charger les libraires en reflexion only.
    /// </summary>
    internal class AssemblyLoadHelper
    {
        /// <summary>
        /// The base class whose subclasses IsMostDerived ranks; fixed at construction.
        /// </summary>
        private readonly Type _baseType;
        /// <summary>
        /// Absolute path of the directory being scanned; set at the start of each scan and read by
        /// both resolve handlers, which look for "&lt;simple name&gt;.dll" under it.
        /// </summary>
        private string _directoryPathFotResolveAssembly;

        /// <summary>
        /// Implementation of application Base class
        /// </summary>
        internal Type DerivedType { get; private set; }

        /// <summary>
        /// At which level is implemented DerivedType in BaseType inheritance
        /// </summary>
        private int _inheritedLevelMax = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyLoadHelper"/> class.
        /// </summary>
        /// <param name="baseType">The base type.</param>
        public AssemblyLoadHelper(Type baseType)
        {
            _baseType = baseType;
        }

        /// <summary>
        /// Loads the directory assemblies by reflexion for action.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        /// <param name="assemblyIgnoreListForReflexion">The assembly ignore list for reflexion.</param>
        /// <param name="filterPredicate">The filter predicate.</param>
        /// <param name="assemblyAction">The assembly action.</param>
        internal void LoadDirectoryAssembliesByReflexionForAction(string directoryPath, List<string> assemblyIgnoreListForReflexion, Func<string, bool> filterPredicate, Action<Assembly> assemblyAction)
        {
            // Set before the handlers are hooked, because any resolve raised while loading reads
            // it; GetFullPath turns a relative path into an absolute one against the current
            // directory.
            _directoryPathFotResolveAssembly = Path.GetFullPath(directoryPath);
            // GetFiles lists only this directory, not subfolders; filterPredicate receives each
            // full path and can drop files before any load is tried.
            List<string> assembliesPath = Directory.GetFiles(directoryPath, "*.dll").Where(filterPredicate).ToList();
            // The handlers live only for this scan and are removed in the finally block, so later
            // resolves in the domain are not redirected here, even when the scan throws.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += CurrentDomain_ReflectionOnlyAssemblyResolve;

            try
            {
                foreach (string assemblyPath in assembliesPath)
                {
                    Trace.WriteLine("AssemblyLoadHelper.ScanDirectoryAndLoadAssembliesForReflexion - Begining " + assemblyPath, TraceLevel.Verbose);

                    try
                    {
                        // First ignore check uses the file name with its extension, e.g.
                        // "Foo.dll", and skips the file before it is loaded.
                        if (assemblyIgnoreListForReflexion.Contains(Path.GetFileName(assemblyPath)))
                        {
                            Trace.WriteLine("AssemblyLoadHelper.ScanDirectoryAndLoadAssembliesForReflexion - Ignore 1 " + assemblyPath, TraceLevel.Verbose);
                            continue;
                        }

                        Assembly assembly = Assembly.ReflectionOnlyLoadFrom(assemblyPath);
                        // Second check uses the assembly's simple name, e.g. "Foo", so the ignore
                        // list can match either form.
                        if (assembly == null || assemblyIgnoreListForReflexion.Contains(assembly.GetName().Name))
                        {
                            Trace.WriteLine("AssemblyLoadHelper.ScanDirectoryAndLoadAssembliesForReflexion - Ignore 2 " + assemblyPath, TraceLevel.Verbose);
                            continue;
                        }

                        // Exceptions thrown by the action pass through the same catch blocks
                        // below.
                        assemblyAction(assembly);
                    }
                    catch (BadImageFormatException)
                    {
                        // Not a managed assembly so Just ignored
                    }
                    catch (ReflectionTypeLoadException rtlex)
                    {
                        // A type load failure is traced with each loader exception and its inner
                        // exception, then with every reflection-only and normally loaded assembly
                        // in the domain; it is then rethrown, which ends the whole scan.
                        Trace.Write(rtlex);
                        for (int i = 0; i < rtlex.LoaderExceptions.Length; i++)
                        {
                            Trace.WriteLine("AssemblyLoadHelper.ScanDirectoryAndLoadAssembliesForReflexion - file : " + assemblyPath + " - Missing dependencies for reflexion. Loader exception " + i.ToString(CultureInfo.InvariantCulture) + " => " + rtlex.LoaderExceptions[i].Message.ToString());
                            Trace.Write(rtlex.LoaderExceptions[i]);

                            if (rtlex.LoaderExceptions[i].InnerException != null)
                            {
                                Trace.Write(rtlex.LoaderExceptions[i].InnerException);
                            }
                        }

                        Trace.WriteLine("AssemblyLoadHelper.ScanDirectoryAndLoadAssembliesForReflexion - Assemblies reflection only loaded : ");
                        Assembly[] assemblies = AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies();
                        foreach (Assembly ass in assemblies)
                        {
                            Trace.WriteLine("AssemblyLoadHelper.ScanDirectoryAndLoadAssembliesForReflexion - Assembly : " + ass.FullName + " / " + ass.Location);
                        }

                        Trace.WriteLine("AssemblyLoadHelper.ScanDirectoryAndLoadAssembliesForReflexion - Assemblies loaded : ");
                        assemblies = AppDomain.CurrentDomain.GetAssemblies();
                        foreach (Assembly ass in assemblies)
                        {
                            Trace.WriteLine("AssemblyLoadHelper.ScanDirectoryAndLoadAssembliesForReflexion - Assembly : " + ass.FullName + " / " + ass.Location);
                        }

                        throw;
                    }
                    catch (FileNotFoundException fnfe)
                    {
                        // A missing file or dependency is traced and rethrown, so the scan stops
                        // at this assembly.
                        Trace.WriteLine("AssemblyLoadHelper.ScanDirectoryAndLoadAssembliesForReflexion - Analyse en cours de " + assemblyPath);
                        Trace.Write(fnfe);
                        throw;
                    }
                }
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= CurrentDomain_ReflectionOnlyAssemblyResolve;
            }
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Trace.WriteLine("AssemblyLoadHelper.AssemblyResolve - file : " + args.Name);
            // args.Name is a display name such as "Foo, Culture=neutral, PublicKeyToken=null"; the
            // text before the first comma gives "Foo.dll", looked for only in the scanned
            // directory.
            string assemblyNameDll = args.Name.Split(',')[0] + ".dll";
            // LoadFrom loads the dependency for execution, not reflection-only.
            Assembly assembly = Assembly.LoadFrom(System.IO.Path.Combine(_directoryPathFotResolveAssembly, assemblyNameDll));
            Trace.WriteLine("AssemblyLoadHelper.AssemblyResolve - assembly : " + assembly.FullName);
            return assembly;
        }

        private Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Dependencies of the reflection-only loaded files: taken from the scanned directory,
            // otherwise by name (framework assemblies).
            string assemblyPath = System.IO.Path.Combine(_directoryPathFotResolveAssembly, args.Name.Split(',')[0] + ".dll");
            // A dependency found in the scanned directory is loaded from that file; otherwise the
            // full display name goes to ReflectionOnlyLoad, which resolves it by identity.
            return File.Exists(assemblyPath) ? Assembly.ReflectionOnlyLoadFrom(assemblyPath) : Assembly.ReflectionOnlyLoad(args.Name);
        }

        /// <summary>
        /// Permet de trouver le type applicatif implementant la classe de base.
        /// </summary>
        /// <param name="assembly">Assemblie dans lequel recherche.</param>
        /// <returns>True si trouve.</returns>
        internal bool FindDerivedType(Assembly assembly)
        {
            bool hasBeenFound = false;

            foreach (Type subtype in assembly.GetTypes())
            {
                bool isAncestor;
                // Every type is checked, even after a hit, so a deeper type later in the list
                // replaces an earlier one; the result is true if any type of this assembly became
                // DerivedType.
                if (this.IsMostDerived(subtype, out isAncestor))
                {
                    hasBeenFound = true;
                }
            }

            return hasBeenFound;
        }

        /// <summary>
        /// Example with _inheritedLevelMax at -1: a type at level 1 sets it to 1, becomes
        /// DerivedType and returns true; a later type at level 2 replaces it; a type at level 1
        /// then returns false with isAncestor true; another type at level 2 throws.
        /// </summary>
        internal bool IsMostDerived(Type scanType, out bool isAncestor)
        {
            bool isMostDerivedFounded = false;
            isAncestor = false;
            int currentLevel = 0;
            // currentLevel comes back through ref from TypeHelper.IsAncestorBaseClass and is
            // compared with the deepest level accepted so far.
            if (Lanlavik.TypeHelper.IsAncestorBaseClass(scanType, _baseType, ref currentLevel))
            {
                isAncestor = true;
                if (currentLevel > _inheritedLevelMax)
                {
                    _inheritedLevelMax = currentLevel;
                    DerivedType = scanType;
                    isMostDerivedFounded = true;
                }
                else if (currentLevel == _inheritedLevelMax)
                {
                    // Two subclasses at the deepest level reached so far are ambiguous and stop
                    // the search; a shallower one is simply not taken.
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture, "There can be only one class {0} to the application", _baseType.Name));
                }
            }

            return isMostDerivedFounded;
        }
    }
}
