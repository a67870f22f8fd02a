using System;

namespace Lanlavik.Progiciel.Configuration
{
    /// <summary>
    /// Options of the Progiciel layer given on the command line of the process, such as
    /// "/InitDomainInOldVersion" or "/InitDomainInOldVersion:false".
    /// </summary>
    public sealed class CommandLineParameters
    {
        private static readonly Lazy<CommandLineParameters> _default =
            new Lazy<CommandLineParameters>(() => new CommandLineParameters(System.Environment.GetCommandLineArgs()));

        public static CommandLineParameters Default
        {
            get { return _default.Value; }
        }

        public CommandLineParameters(string[] args)
        {
            DomainInitialization = new DomainInitializationParameters { InitDomainInOldVersion = false };
            foreach (string arg in args ?? new string[0])
            {
                string option = arg.TrimStart('/', '-');
                string name = option.Split(':', '=')[0];
                if (string.Equals(name, "InitDomainInOldVersion", StringComparison.OrdinalIgnoreCase))
                {
                    bool value;
                    string text = option.Length > name.Length ? option.Substring(name.Length + 1) : null;
                    DomainInitialization.InitDomainInOldVersion = text == null || (bool.TryParse(text, out value) && value);
                }
            }
        }

        public DomainInitializationParameters DomainInitialization { get; private set; }
    }

    /// <summary>
    /// Command-line options about the creation of domains.
    /// </summary>
    public sealed class DomainInitializationParameters
    {
        /// <summary>
        /// True to create the domain databases for the older SQL Server version; false by default.
        /// </summary>
        public bool? InitDomainInOldVersion { get; set; }
    }
}
