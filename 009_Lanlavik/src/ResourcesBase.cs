using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Lanlavik
{
    /// <summary>
    /// Localized strings looked up by id in the resource assemblies registered with RegisterAssembly, the last
    /// registered first. An id found nowhere is given back as is.
    /// </summary>
    public abstract class ResourcesBase
    {
        private readonly List<ResourceManager> _managers = new List<ResourceManager>();

        /// <summary>
        /// Registers the resources "baseName" of an assembly, given by its file (absolute, or beside this assembly)
        /// or by its name. A file that does not exist is skipped.
        /// </summary>
        public void RegisterAssembly(string assemblyFile, string baseName)
        {
            Requires.NotNullOrEmpty(assemblyFile, nameof(assemblyFile));
            Requires.NotNullOrEmpty(baseName, nameof(baseName));
            string path = Path.IsPathRooted(assemblyFile) ? assemblyFile : Path.Combine(IO.PathUtils.GetCurrentAssemblyPath(), assemblyFile);
            if (!File.Exists(path))
            {
                Diagnostics.Trace.WriteLine("Resources: assembly not found " + path, Diagnostics.TraceLevel.Verbose);
                return;
            }

            RegisterAssembly(Assembly.LoadFrom(path), baseName);
        }

        public void RegisterAssembly(Assembly assembly, string baseName)
        {
            Requires.NotNull(assembly, nameof(assembly));
            lock (_managers)
            {
                _managers.Insert(0, new ResourceManager(baseName, assembly));
            }
        }

        public string GetString(string id)
        {
            return GetStringByLanguage(id, CultureInfo.CurrentUICulture);
        }

        public string GetString(string id, params object[] args)
        {
            return GetStringByLanguage(id, CultureInfo.CurrentUICulture, args);
        }

        /// <summary>
        /// The string in the language given by its culture name ("fr", "en-US"; the current UI culture when empty).
        /// </summary>
        public string GetStringByLanguage(string language, string id, params object[] args)
        {
            CultureInfo culture = string.IsNullOrEmpty(language) ? CultureInfo.CurrentUICulture : CultureInfo.GetCultureInfo(language);
            return GetStringByLanguage(id, culture, args);
        }

        public string GetStringByLanguage(string id, CultureInfo culture, params object[] args)
        {
            string text = Find(ResolveId(id), culture) ?? id;
            return args == null || args.Length == 0 ? text : string.Format(culture, text, args);
        }

        /// <summary>
        /// The string of the first id that has one (the next ids are fallbacks); the first id when none has.
        /// </summary>
        public string GetString(string[] ids, params object[] args)
        {
            return GetStringByLanguage(CultureInfo.CurrentUICulture, ids, args);
        }

        public string GetStringByLanguage(CultureInfo culture, string[] ids, params object[] args)
        {
            Requires.NotNullOrEmpty(ids, nameof(ids));
            culture = culture ?? CultureInfo.CurrentUICulture;
            foreach (string id in ids)
            {
                if (Find(ResolveId(id), culture) != null)
                {
                    return GetStringByLanguage(id, culture, args);
                }
            }

            return GetStringByLanguage(ids[0], culture, args);
        }

        protected virtual string ResolveId(string id)
        {
            return id;
        }

        private string Find(string id, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            lock (_managers)
            {
                foreach (ResourceManager manager in _managers)
                {
                    try
                    {
                        string text = manager.GetString(id, culture);
                        if (text != null)
                        {
                            return text;
                        }
                    }
                    catch (MissingManifestResourceException)
                    {
                        // This assembly holds no such resources: the next one is tried.
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// The framework's localized strings.
    /// </summary>
    public sealed class FrameworkResources : ResourcesBase
    {
        public static FrameworkResources Instance { get; } = new FrameworkResources();

        private FrameworkResources()
        {
        }
    }
}
