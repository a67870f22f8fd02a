using System;
using System.IO;
using System.Xml.Linq;

namespace Lanlavik.Configuration
{
    /// <summary>
    /// The setup parameters of the installation, read from the file Parameter.Setup.Config (SetupProvider,
    /// SetupInformations): its parts Client, Service and Diagnostic each hold "add" elements with a key and a value.
    /// <code>
    /// &lt;SetupParameters&gt;
    ///   &lt;Service&gt;&lt;add key="ServicesParamsDirectoryPath" value="C:\Params" /&gt;&lt;/Service&gt;
    /// &lt;/SetupParameters&gt;
    /// </code>
    /// A missing file gives parameters with no value.
    /// </summary>
    public class SetupParameters
    {
        private static readonly object _lock = new object();
        private static SetupParameters _default;

        public SetupParameters()
        {
            Client = new ClientSetupParameters();
            Service = new ServiceSetupParameters();
            Diagnostic = new DiagnosticSetupParameters();
        }

        /// <summary>
        /// The parameters of the setup file, read on first use.
        /// </summary>
        public static SetupParameters Default
        {
            get
            {
                lock (_lock)
                {
                    return _default ?? (_default = Load(SetupProvider.DefaultConfigFilePath));
                }
            }

            set
            {
                lock (_lock)
                {
                    _default = value;
                }
            }
        }

        public ClientSetupParameters Client { get; private set; }

        public ServiceSetupParameters Service { get; private set; }

        public DiagnosticSetupParameters Diagnostic { get; private set; }

        public static SetupParameters Load(string filePath)
        {
            var parameters = new SetupParameters();
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                XElement root = XDocument.Load(filePath).Root;
                parameters.Client.Load(root?.Element("Client"));
                parameters.Service.Load(root?.Element("Service"));
                parameters.Diagnostic.Load(root?.Element("Diagnostic"));
            }

            return parameters;
        }
    }
}
