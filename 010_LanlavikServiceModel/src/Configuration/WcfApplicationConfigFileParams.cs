/*
 * Holds strings gathered for a WCF application config file: the configSource values of the
 * behaviors, bindings and client sections, the config content, and two trace diagnostics contents.
 */
namespace Lanlavik.ServiceModel.Configuration
{
    internal class WcfApplicationConfigFileParams
    {
        public string BehaviorsConfigSourceAttribute { get; internal set; }

        public string BindingsConfigSourceAttribute { get; internal set; }

        public string ClientConfigSourceAttribute { get; internal set; }

        public string AppConfigContent { get; internal set; }

        public string ServiceTraceSystemDiagnosticContent { get; internal set; }

        public string ServiceTraceServiceModelDiagnosticContent { get; internal set; }
    }
}
