/*
 * Defines the string keys under which values are stored in a context's property dictionary, so
 * every reader and writer of a setting uses the same key text. Changing a value here changes the
 * key that is looked up, and values stored under the old text would no longer be found.
 */
namespace Lanlavik.ServiceModel.Description
{
    /// <summary>
    /// Contains all static strings of the names of parameters in the context.
    /// </summary>
    internal static class ContextNamesBase
    {
        internal static readonly string UserName = "UserName";
        internal static readonly string PassWord = "PassWord";
        internal static readonly string Language = "Language";
        /// <summary>
        /// The stored key text is "BDName", not the member name; lookups must use this member
        /// rather than a literal.
        /// </summary>
        internal static readonly string DataBaseName = "BDName";
        internal static readonly string ResourceAliases = "ResourceAliases";
        internal static readonly string SqlTracing = "SqlTracing";
        internal static readonly string SqlTraces = "SqlTraces";
        internal static readonly string SqlQueriesCollecting = "SqlQueriesCollecting";
        internal static readonly string SqlQueries = "SqlQueries";

        /// <summary>
        /// Keys for the Application Insights settings carried in the context.
        /// </summary>
        internal static readonly string AppInsightsInstrumentationKey = "AppInsightsInstrumentationKey";
        internal static readonly string AppInsightsSessionId = "AppInsightsSessionId";
        internal static readonly string AppInsigthsTraceLevel = "AppInsightsTraceLevel";

        internal static readonly string AccessToken = "AccessToken";

        internal static readonly string CallFromLanlavikClient = "CallFromLanlavikClient";
    }

}
