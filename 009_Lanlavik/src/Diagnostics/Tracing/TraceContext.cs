/*
 * Carries the application, SQL Server, user and context values written with a traced exception,
 * and renders them as text. ToString emits one "Name : value" line per non-empty value in a fixed
 * order, then the extended properties. The static EnableSQLInformation switch is shared by all
 * instances and is not read by this class.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// Informations on the running application written with a traced exception (Trace.Write(TraceContext, ...)).
    /// </summary>
    public class TraceContext
    {
        /// <summary>
        /// Free-form pairs rendered after the fixed values, in the dictionary's enumeration order.
        /// A key reused through the indexer replaces its value.
        /// </summary>
        private readonly IDictionary<string, string> _extendedProperties = new Dictionary<string, string>();

        /// <summary>
        /// Whether the SQL Server informations are collected (it costs a query).
        /// </summary>
        public static bool EnableSQLInformation { get; set; } = true;

        public string OSVersion { get; set; }
        public string SqlDataSource { get; set; }
        public string SqlVersion { get; set; }
        public string SqlEdition { get; set; }
        public string SqlServerHostPlatform { get; set; }
        public string SqlServerHostWindowsVersion { get; set; }
        public string SqlServerHostWindowsRelease { get; set; }
        public string SqlServerHostProcessorCount { get; set; }
        public string SqlServerHostPhysicalMemory { get; set; }
        public bool IsAzure { get; set; }
        public string SpecificApplicationInformationsForLog { get; set; }
        public string AppInsightsFolder { get; set; }
        /// <summary>
        /// The availability flag is not rendered; only the unavailability reason text is.
        /// </summary>
        public bool IsCurrentContextAvailable { get; set; }
        public string CurrentContextUnavailabilityReason { get; set; }
        public string ClientId { get; set; }
        public int DomainId { get; set; }
        public CultureInfo CurrentCulture { get; set; }
        public string ApplicationUserId { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        public string WindowsUserId { get; set; }

        public IDictionary<string, string> ExtendedProperties
        {
            get { return _extendedProperties; }
        }

        /// <summary>
        /// One "Name : value" line per informed value, the extended properties last.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            Append(sb, "ApplicationName", ApplicationName);
            Append(sb, "ApplicationVersion", ApplicationVersion);
            Append(sb, "OSVersion", OSVersion);
            // False is the default and is skipped; only true gives "IsAzure : True".
            Append(sb, "IsAzure", IsAzure ? "True" : null);
            Append(sb, "SqlDataSource", SqlDataSource);
            Append(sb, "SqlVersion", SqlVersion);
            Append(sb, "SqlEdition", SqlEdition);
            Append(sb, "SqlServerHostPlatform", SqlServerHostPlatform);
            Append(sb, "SqlServerHostWindowsVersion", SqlServerHostWindowsVersion);
            Append(sb, "SqlServerHostWindowsRelease", SqlServerHostWindowsRelease);
            Append(sb, "SqlServerHostProcessorCount", SqlServerHostProcessorCount);
            Append(sb, "SqlServerHostPhysicalMemory", SqlServerHostPhysicalMemory);
            Append(sb, "ClientId", ClientId);
            // DomainId 0 counts as not set. 42 gives "DomainId : 42", written with the invariant
            // culture.
            Append(sb, "DomainId", DomainId != 0 ? DomainId.ToString(CultureInfo.InvariantCulture) : null);
            // The culture name, such as "fr-FR", is used; a null culture is skipped.
            Append(sb, "CurrentCulture", CurrentCulture?.Name);
            Append(sb, "ApplicationUserId", ApplicationUserId);
            Append(sb, "WindowsUserId", WindowsUserId);
            Append(sb, "AppInsightsFolder", AppInsightsFolder);
            Append(sb, "CurrentContextUnavailabilityReason", CurrentContextUnavailabilityReason);
            // The label differs from the property name, so the text shows
            // "SpecificApplicationInformations".
            Append(sb, "SpecificApplicationInformations", SpecificApplicationInformationsForLog);
            foreach (var property in _extendedProperties)
            {
                Append(sb, property.Key, property.Value);
            }

            // The result is empty when nothing is set; otherwise it ends with a line break.
            return sb.ToString();
        }

        private static void Append(StringBuilder sb, string name, string value)
        {
            // Null and empty values both give no line, so a property set to "" looks the same as
            // an unset one.
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append(name).Append(" : ").AppendLine(value);
            }
        }
    }
}
