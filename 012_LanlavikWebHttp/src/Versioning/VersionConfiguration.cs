using Lanlavik.Collections;
using Microsoft.Web.Http;
using Microsoft.Web.Http.Versioning;
using System.Collections.Generic;
using System.Linq;

namespace Lanlavik.Web.Http.Versioning
{
    /// <summary>
    /// Represents the configuration of the versions of all the web api.
    /// </summary>
    /// <example>
    /// Should be use in the OWIN configuration of the web api application.
    /// <code>
    /// <![CDATA[
    /// VersionConfiguration.Instance.AddVersion("1.0").
    /// VersionConfiguration.Instance.AddVersion("1.1").Substitute("5.0");
    /// ]]>
    /// </code>
    /// <para>Declare 1.0 and 1.1 version, and specify that if we use a library (like the framework) that uses 5.0 version : link 1.1 version with 5.0 version.</para>
    /// </example>
    /// <example>
    /// Should be use in the OWIN configuration of the web api application to support a third part namespace versions.
    /// <code>
    /// <![CDATA[
    /// VersionConfiguration.Instance.MainNamespace = "Lanlavik.Progiciel.Employees.WebApi";
    /// VersionConfiguration.Instance.AddVersionWithToolsMapping("1.0", "1.0"); // version of this project without framework
    /// VersionConfiguration.Instance.AddVersionWithToolsMapping("2.0", "15.5"); // version associated to the version 15.5 of the framework
    /// VersionConfiguration.Instance.AddVersion("3.0"); //! also version of this project without any framework version defined
    /// ]]>
    /// </code>
    /// <para>! : Takes care that configuration of this version is not be required !</para>
    /// </example>
    public class VersionConfiguration
    {
        #region CONSTANTS

        /// <summary>
        /// Namespace key under which framework (tools) versions are substituted in the main
        /// namespace definitions.
        /// </summary>
        internal const string Framework = "Lanlavik.Progiciel.Web.Http.WebApiApplication.Framework";

        #endregion

        #region FIELDS

        private static VersionConfiguration _instance;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Private constructor, so Instance is the only way to obtain a configuration.
        /// </summary>
        private VersionConfiguration()
        {
            MainNamespace = string.Empty;
            _namespacesVersionDefinitions = new Dictionary<string, ApiVersionDefinitions>();
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets the singleton instance of the version configuration of the current web application.
        /// </summary>
        public static VersionConfiguration Instance
        {
            get
            {
                // Lazy creation with no locking. Configuration is expected to happen once at
                // startup, before concurrent use.
                if (_instance == null)
                {
                    _instance = new VersionConfiguration();
                }

                return _instance;
            }
        }

        #region MainNamespace

        /// <summary>
        /// Gets or sets the main namespace.
        /// </summary>
        public string MainNamespace { get; set; }

        #endregion

        #region NamespacesVersionDefinitions

        private Dictionary<string, ApiVersionDefinitions> _namespacesVersionDefinitions { get; }

        internal ApiVersionDefinitions MainNamespaceVersionDefinitions { get => FindVersionDefinitions(MainNamespace); }

        #endregion

        #endregion

        #region METHODS

        /// <summary>
        /// Resets all definitions and the main namespace, for example between test runs.
        /// </summary>
        internal void Clear()
        {
            _namespacesVersionDefinitions.Clear();
            MainNamespace = string.Empty;
        }

        /// <summary>
        /// Add an acceptable API version definition to the definitions.
        /// </summary>
        /// <param name="mainApiVersion">The API version of the current web api application - main namespace.</param>
        /// <param name="toolsApiVersion">The API version for the current version, specify that a tools api version was used.</param>
        public void AddVersionWithToolsMapping(string mainApiVersion, string toolsApiVersion)
        {
            // Declares a main namespace version and links it to a framework version. For example,
            // ("2.0", "15.5") makes framework 15.5 resolve to main 2.0.
            AddVersion(mainApiVersion, MainNamespace).Substitute(toolsApiVersion, Framework);
        }

        /// <summary>
        /// Versions are converted only when the main definitions hold a mapping for that namespace.
        /// Otherwise they are returned unchanged.
        /// </summary>
        internal IReadOnlyList<ApiVersion> TryToConvertIntoMainNamespaceVersions(string thirdPartyNamespace, IReadOnlyList<ApiVersion> thirdPartyVersions)
        {
            ApiVersionDefinitions mainVersionDefinitions = FindVersionDefinitions(MainNamespace);

            if (mainVersionDefinitions.HasThirdPartyMapping(thirdPartyNamespace))
            {
                thirdPartyVersions = ConvertIntoMainNamespaceVersions(mainVersionDefinitions, thirdPartyNamespace, thirdPartyVersions);
            }

            return thirdPartyVersions;
        }

        /// <summary>
        /// Each third-party version may map to zero or more main versions. The union is
        /// de-duplicated and sorted, and unmapped versions are dropped.
        /// </summary>
        private static IReadOnlyList<ApiVersion> ConvertIntoMainNamespaceVersions(ApiVersionDefinitions mainVersionDefinitions, string thirdPartyNamespace, IReadOnlyList<ApiVersion> thirdPartyVersions)
        {
            List<ApiVersion> mainVersions = new List<ApiVersion>();

            foreach (ApiVersion thirdPartyApiVersion in thirdPartyVersions)
            {
                var currentMainVersions = mainVersionDefinitions.VersionsFor(thirdPartyNamespace, thirdPartyApiVersion);
                mainVersions.AddRange(currentMainVersions);
            }

            thirdPartyVersions = mainVersions.Distinct().ToSortedReadOnlyList();
            return thirdPartyVersions;
        }

        /// <summary>
        /// Add an acceptable API version definition to the definitions.
        /// </summary>
        /// <param name="apiVersion">The API version of the current web api application.</param>
        /// <returns></returns>
        public ApiVersionBuilder AddVersion(string apiVersion)
        {
            return AddVersion(apiVersion, null);
        }

        /// <summary>
        /// Add an acceptable API version definition to the definitions.
        /// </summary>
        /// <param name="apiVersion">The API version.</param>
        /// <param name="aNamespace">The associated namespace of the API versions.</param>
        /// <returns></returns>
        public ApiVersionBuilder AddVersion(string apiVersion, string aNamespace)
        {
            // A null or empty version string is rejected before any definition is created.
            Requires.NotNullOrEmpty(apiVersion, "apiVersion");

            // Passing null means the main namespace. An empty string is a distinct key, though it
            // equals the default MainNamespace.
            if (aNamespace == null)
            {
                aNamespace = MainNamespace;
            }

            ApiVersionDefinitions versionDefinitions = FindVersionDefinitions(aNamespace);

            ApiVersionBuilder builder = new ApiVersionBuilder(aNamespace, apiVersion, versionDefinitions);
            return builder;
        }

        /// <summary>
        /// Never returns null. An unknown namespace gets an empty definition set that is stored on
        /// first lookup, so later additions to it are kept.
        /// </summary>
        internal ApiVersionDefinitions FindVersionDefinitions(string @namespace)
        {
            if (!_namespacesVersionDefinitions.TryGetValue(@namespace, out ApiVersionDefinitions versionDefinitions))
            {
                versionDefinitions = new ApiVersionDefinitions();
                _namespacesVersionDefinitions.Add(@namespace, versionDefinitions);
            }

            return versionDefinitions;
        }

        #endregion
    }
}
