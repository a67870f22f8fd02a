using System;
using System.IO;

namespace Lanlavik.Configuration.ExtensionMethods
{
    public static class SetupParametersExtensions
    {
        /// <summary>
        /// ServicesParamsDirectoryPath made absolute from the application's base directory when it is relative.
        /// </summary>
        public static string GetServicesParamsDirectoryAbsolutePath(this ServiceSetupParameters parameters)
        {
            Requires.NotNull(parameters, nameof(parameters));
            string path = parameters.ServicesParamsDirectoryPath ?? string.Empty;
            return Path.IsPathRooted(path) ? path : Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
        }
    }
}
