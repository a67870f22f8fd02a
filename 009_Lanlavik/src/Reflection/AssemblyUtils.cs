using System;
using System.Reflection;

namespace Lanlavik.Reflection
{
    /// <summary>
    /// Type names in "almost full" form: "Namespace.Type, AssemblyName", without version, culture or key, so that
    /// they survive a new version of the assembly.
    /// </summary>
    public static class AssemblyUtils
    {
        public static string GetAlmostFullName(Type type)
        {
            Requires.NotNull(type, nameof(type));
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        /// <summary>
        /// "AssemblyName" of "Namespace.Type, AssemblyName"; empty when the name has no assembly part.
        /// </summary>
        public static string GetAssemblyNameFromAlmostFullName(string almostFullName)
        {
            int comma = FindAssemblySeparator(almostFullName);
            return comma < 0 ? string.Empty : almostFullName.Substring(comma + 1).Split(',')[0].Trim();
        }

        /// <summary>
        /// "Namespace.Type" of "Namespace.Type, AssemblyName".
        /// </summary>
        public static string ReduceAlmostFullNameToFullName(string almostFullName)
        {
            int comma = FindAssemblySeparator(almostFullName);
            return comma < 0 ? almostFullName : almostFullName.Substring(0, comma).Trim();
        }

        /// <summary>
        /// The type of an almost full (or full) name, looked up in the loaded assemblies when the assembly is not
        /// named or not found by its name; null when none has it.
        /// </summary>
        public static Type GetType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            Type type = Type.GetType(typeName, false);
            if (type != null)
            {
                return type;
            }

            string assemblyName = GetAssemblyNameFromAlmostFullName(typeName);
            string fullName = ReduceAlmostFullNameToFullName(typeName);
            if (assemblyName.Length > 0)
            {
                try
                {
                    type = Assembly.Load(assemblyName).GetType(fullName, false);
                }
                catch (Exception)
                {
                    // Not loadable by its name: the loaded assemblies are searched.
                }
            }

            if (type == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(fullName, false);
                    if (type != null)
                    {
                        break;
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// The comma after the type name, generic arguments in brackets skipped.
        /// </summary>
        private static int FindAssemblySeparator(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return -1;
            }

            int depth = 0;
            for (int index = 0; index < name.Length; index++)
            {
                switch (name[index])
                {
                    case '[': depth++; break;
                    case ']': depth--; break;
                    case ',':
                        if (depth == 0)
                        {
                            return index;
                        }

                        break;
                }
            }

            return -1;
        }
    }
}
