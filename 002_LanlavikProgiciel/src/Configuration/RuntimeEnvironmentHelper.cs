using System;

namespace Lanlavik.Progiciel.Configuration
{
    /// <summary>
    /// Tells which platform environment (production, pre-production or test) the application targets,
    /// from the environment variable "IP.Test.RuntimeEnvironment": empty or "PROD" is production,
    /// "PREPROD" pre-production, any other name a test environment.
    /// </summary>
    public static class RuntimeEnvironmentHelper
    {
        private const string VariableName = "IP.Test.RuntimeEnvironment";

        private static string Environment
        {
            get { return System.Environment.GetEnvironmentVariable(VariableName) ?? string.Empty; }
        }

        public static bool IsPreProductionEnvironment
        {
            get { return string.Equals(Environment, "PREPROD", StringComparison.OrdinalIgnoreCase); }
        }

        public static bool IsTestEnvironment
        {
            get
            {
                string environment = Environment;
                return environment.Length != 0
                    && !string.Equals(environment, "PROD", StringComparison.OrdinalIgnoreCase)
                    && !IsPreProductionEnvironment;
            }
        }
    }
}
