using System;
using System.IO;

namespace Lanlavik.IO
{
    public static class PathUtils
    {
        /// <summary>
        /// The folder of the framework's assemblies (the application's bin folder), where they were loaded from even
        /// when a runner shadow-copies them.
        /// </summary>
        public static string GetCurrentAssemblyPath()
        {
            return Path.GetDirectoryName(new Uri(typeof(PathUtils).Assembly.CodeBase).LocalPath);
        }

        /// <summary>
        /// The path on disk: environment variables expanded, and a relative path taken from the assemblies' folder.
        /// </summary>
        public static string GetPhysicalPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            string expanded = Environment.ExpandEnvironmentVariables(path);
            return Path.IsPathRooted(expanded) ? expanded : Path.GetFullPath(Path.Combine(GetCurrentAssemblyPath(), expanded));
        }

        /// <summary>
        /// The full path, with "." and ".." resolved.
        /// </summary>
        public static string GetAbsolutePath(string path)
        {
            return string.IsNullOrEmpty(path) ? path : Path.GetFullPath(path);
        }
    }
}
