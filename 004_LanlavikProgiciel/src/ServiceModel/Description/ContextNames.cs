namespace Lanlavik.Progiciel.ServiceModel.Description
{
    /// <summary>
    /// Keys of the Progiciel values kept in the client and service contexts, beside those of ContextNamesBase.
    /// </summary>
    internal static class ContextNames
    {
        internal static readonly string AppInsightsFolder = "AppInsightsFolder";
        internal static readonly string IsEmployee = "IsEmployee";
    }
}
