/*
 * Thin wrappers over Environment for reading and writing variables, plus tries that parse a
 * boolean or require a non-empty value.
 */
using System;

namespace Lanlavik
{
    public static class EnvironmentVariableHelper
    {
        public static string Get(string name)
        {
            // Without a target, the current process environment is read.
            return Environment.GetEnvironmentVariable(name);
        }

        public static string Get(string name, EnvironmentVariableTarget target)
        {
            return Environment.GetEnvironmentVariable(name, target);
        }

        public static void Set(string name, string value, EnvironmentVariableTarget target)
        {
            Environment.SetEnvironmentVariable(name, value, target);
        }

        /// <summary>
        /// Reads a variable holding "true" or "false"; value is left as is otherwise.
        /// </summary>
        public static bool TryGetBoolean(string name, ref bool value)
        {
            bool parsed;
            // bool.TryParse ignores case and surrounding spaces. An unset variable gives null and
            // fails, leaving value untouched.
            if (bool.TryParse(Get(name), out parsed))
            {
                value = parsed;
                return true;
            }

            return false;
        }

        public static bool TryGetNotEmpty(string name, out string value)
        {
            // value is assigned even on failure, to null or an empty string.
            value = Get(name);
            return !string.IsNullOrEmpty(value);
        }
    }
}
