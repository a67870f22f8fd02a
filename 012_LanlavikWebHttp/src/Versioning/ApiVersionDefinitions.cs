/*
 * Keeps the registry of API versions declared through ApiVersionBuilder and, for each third-party
 * namespace, a map from each main version to the version that namespace uses. AddVersion keeps the
 * list sorted, so MinVersion, MaxVersion and AllVersionsBetween can rely on its order. AddMapping,
 * HasThirdPartyMapping and VersionsFor share one lazily filled dictionary through
 * FindThirdPartyMapping. Version strings are parsed by ApiVersionHelper, so a malformed string
 * raises FormatException before any state changes.
 */
using Microsoft.Web.Http;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanlavik.Web.Http.Versioning
{
    internal class ApiVersionDefinitions
    {
        private readonly List<ApiVersion> _versions = new List<ApiVersion>();
        private readonly Dictionary<string, Dictionary<ApiVersion, ApiVersion>> _mappingWithOtherVersions = new Dictionary<string, Dictionary<ApiVersion, ApiVersion>>();

        internal ApiVersion AddVersion(string apiVersion)
        {
            Requires.NotNullOrEmpty(apiVersion, "apiVersion");

            ApiVersion version = ApiVersionHelper.TryToConvert(apiVersion);

            // There is no duplicate check, so adding the same version twice keeps two entries; the
            // sort after each add keeps the list ascending.
            _versions.Add(version);
            _versions.Sort((v1, v2) => v1.CompareTo(v2));
            return version;
        }

        internal ApiVersion MinVersion
        {
            get
            {
                // Both bounds throw InvalidOperationException until at least one version has been
                // added.
                if (!_versions.Any())
                {
                    throw new InvalidOperationException("There is no defined version.");
                }
                return _versions.First();
            }
        }

        internal ApiVersion MaxVersion
        {
            get
            {
                if (!_versions.Any())
                {
                    throw new InvalidOperationException("There is no defined version.");
                }
                return _versions.Last();
            }
        }

        // Retourne toutes les versions comprises entre 2 bornes spécifiées en paramètre
        internal IEnumerable<ApiVersion> AllVersionsBetween(ApiVersion v1, ApiVersion v2)
        {
            ApiVersion from, to;

            Requires.NotNull(v1, "v1");
            Requires.NotNull(v2, "v2");

            // Bounds may come in either order and are inclusive: with versions 1.0, 2.0 and 3.0,
            // the call (3.0, 1.5) yields 2.0 then 3.0, in list order.
            if (v1 <= v2)
            {
                from = v1;
                to = v2;
            }
            else
            {
                from = v2;
                to = v1;
            }
            return _versions.Where((d) => d >= from && d <= to).Select((d) => d);
        }

        internal void AddMapping(string mainApiVersion, string thirdPartyApiVersion, string thirdPartyNamespace)
        {
            Requires.NotNullOrEmpty(mainApiVersion, "mainApiVersion");
            Requires.NotNullOrEmpty(thirdPartyApiVersion, "thirdPartyApiVersion");

            ApiVersion version = ApiVersionHelper.TryToConvert(mainApiVersion);
            ApiVersion thirdPartyVersion = ApiVersionHelper.TryToConvert(thirdPartyApiVersion);

            Dictionary<ApiVersion, ApiVersion> thirdPartyMapping = FindThirdPartyMapping(thirdPartyNamespace);

            // The indexer replaces any earlier third-party version for the same main version
            // rather than throwing.
            thirdPartyMapping[version] = thirdPartyVersion;
        }

        private Dictionary<ApiVersion, ApiVersion> FindThirdPartyMapping(string thirdPartyNamespace)
        {
            Dictionary<ApiVersion, ApiVersion> thirdPartyMapping;
            // An unknown namespace gets an empty map that stays stored, so lookups through
            // HasThirdPartyMapping or VersionsFor also create entries.
            if (!_mappingWithOtherVersions.TryGetValue(thirdPartyNamespace, out thirdPartyMapping))
            {
                thirdPartyMapping = new Dictionary<ApiVersion, ApiVersion>();
                _mappingWithOtherVersions.Add(thirdPartyNamespace, thirdPartyMapping);
            }

            return thirdPartyMapping;
        }

        internal bool HasThirdPartyMapping(string thirdPartyNamespace)
        {
            Dictionary<ApiVersion, ApiVersion> thirdPartyMapping = FindThirdPartyMapping(thirdPartyNamespace);
            return thirdPartyMapping.Any();
        }

        internal IEnumerable<ApiVersion> VersionsFor(string thirdPartyNamespace, ApiVersion thirdPartyApiVersion)
        {
            Dictionary<ApiVersion, ApiVersion> thirdPartyMapping = FindThirdPartyMapping(thirdPartyNamespace);
            // This is a reverse lookup: with mappings 1.0→3.0 and 2.0→3.0, asking for 3.0 gives
            // 1.0 and 2.0. The query is lazy and reads the map only when enumerated.
            return thirdPartyMapping
                .Where(pair => pair.Value == thirdPartyApiVersion)
                .Select(pair => pair.Key);
        }
    }
}
