/*
 * Runs every InitializerAttribute of each non-dynamic assembly at most once. Initialize() hooks
 * AssemblyLoad once and then walks the assemblies already loaded. The shared set records handled
 * assemblies.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Lanlavik.Runtime
{
    /// <summary>
    /// Runs the InitializerAttribute of each loaded assembly, and of each assembly loaded later, once.
    /// </summary>
    public static class InitializerManager
    {
        private static readonly HashSet<Assembly> _initialized = new HashSet<Assembly>();
        private static bool _listening;

        public static void Initialize()
        {
            lock (_initialized)
            {
                if (!_listening)
                {
                    // The hook is added before the scan, so an assembly loaded during it is still
                    // handled.
                    AppDomain.CurrentDomain.AssemblyLoad += (sender, args) => Initialize(args.LoadedAssembly);
                    _listening = true;
                }
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Initialize(assembly);
            }
        }

        public static void Initialize(Assembly assembly)
        {
            lock (_initialized)
            {
                // Add returns false for a known assembly, so a later call from the event or the
                // scan returns at once.
                if (assembly.IsDynamic || !_initialized.Add(assembly))
                {
                    return;
                }
            }

            object[] attributes;
            try
            {
                attributes = assembly.GetCustomAttributes(typeof(InitializerAttribute), false);
            }
            catch (Exception exception)
            {
                Diagnostics.Trace.Write(exception, "InitializerManager: attributes of " + assembly.FullName, Diagnostics.TraceLevel.Warning);
                return;
            }

            // Attributes run outside the lock. If one throws, the rest are skipped, but the
            // assembly stays marked as done.
            foreach (InitializerAttribute attribute in attributes)
            {
                attribute.Initialize(assembly);
            }
        }
    }
}
