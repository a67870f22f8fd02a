/*
 * Sends a caller-supplied set of string key/value pairs as a single trace event named
 * AppInsightsTraceListener.PersistentDiagnosticInformations. Each pair becomes one event property.
 */
using System;
using System.Collections.Generic;
using Lanlavik.Diagnostics.Tracing;

namespace Lanlavik.Diagnostics.PersistentDiagnosticInformations
{
	/// <summary>
	/// Utilities method for PersistentDiagnosticInformations
	/// </summary>
	public static class PersistentDiagnosticInformationsHelper
	{
        /// <summary>
        /// Sends the specified informations.
        /// </summary>
        /// <param name="informations">The informations.</param>
        /// <exception cref="System.ArgumentNullException">informations</exception>
        public static void Send(Dictionary<string, string> informations)
        {
            if (informations == null)
            {
                throw new ArgumentNullException("informations");
            }

            TraceEventParameters tracePersistentDiagnosticInformations = new TraceEventParameters();
            foreach (var personalInformation in informations)
            {
                // Properties.Add receives the keys unchanged, and the input dictionary cannot hold
                // duplicate keys.
                tracePersistentDiagnosticInformations.Properties.Add(personalInformation.Key, personalInformation.Value);
            }

            Trace.TrackEvent(AppInsightsTraceListener.PersistentDiagnosticInformations, tracePersistentDiagnosticInformations);

        }
	}
}
