using System;
using Lanlavik.Configuration;

namespace Lanlavik.Progiciel.Configuration
{
    /// <summary>
    /// The Progiciel parameters of the command line of this process, such as
    /// "/DomainInitialization.InitDomainInOldVersion=true".
    /// </summary>
    public sealed class CommandLineParameters : CommandLineParametersBase
    {
        private static readonly Lazy<CommandLineParameters> _default =
            new Lazy<CommandLineParameters>(() => new CommandLineParameters(Environment.GetCommandLineArgs()));

        public CommandLineParameters(string[] arguments) : base(arguments)
        {
            DomainInitialization = new DomainInitializationParameters(this);
        }

        public static new CommandLineParameters Default
        {
            get { return _default.Value; }
        }

        public DomainInitializationParameters DomainInitialization { get; private set; }

        /// <summary>
        /// What the command line says about the creation of domains.
        /// </summary>
        public sealed class DomainInitializationParameters
        {
            private readonly CommandLineParameters _owner;

            internal DomainInitializationParameters(CommandLineParameters owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// True to create the domain databases for the older SQL Server version; false when not given.
            /// </summary>
            public bool? InitDomainInOldVersion
            {
                get
                {
                    bool value;
                    string text = _owner["DomainInitialization.InitDomainInOldVersion"];
                    return text != null && (text.Length == 0 || (bool.TryParse(text, out value) && value));
                }
            }
        }
    }
}
