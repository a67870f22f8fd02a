using System;
using Lanlavik.Configuration;

namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// The trace level to start with: the "TraceLevel" value of the diagnostic setup parameters, Info when none is set.
    /// </summary>
    public class TraceLevelContext
    {
        public TraceLevelContext()
        {
            TraceLevel level;
            string configured = SetupParameters.Default.Diagnostic["TraceLevel"] as string;
            TraceLevel = !string.IsNullOrEmpty(configured) && Enum.TryParse(configured, true, out level) ? level : TraceLevel.Info;
        }

        public TraceLevel TraceLevel { get; set; }
    }
}
