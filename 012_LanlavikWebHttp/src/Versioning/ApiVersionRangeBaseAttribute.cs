using Lanlavik.Collections;
using Microsoft.Web.Http;
using Microsoft.Web.Http.Versioning;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Lanlavik.Web.Http.Versioning
{
    /// <summary>
    /// Represents the base class of all attribute which defines version ranges.
    /// </summary>
    /// <remarks>
    /// <para>If no version range is provided (From and To), the range is taken from
    /// the configuration default values.</para>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public abstract class ApiVersionRangeBaseAttribute : Attribute, IApiVersionProvider
    {
        private const string _unavailableVersion = "0.1";
        private ApiVersionProviderOptions _options;
        private Lazy<IReadOnlyList<ApiVersion>> _versions;

        /// <summary>
        /// Gets or sets the definition start version.
        /// </summary>
        public string From { get; set; } = null;

        /// <summary>
        /// Gets or sets the definition end version.
        /// </summary>
        public string To { get; set; } = null;

        /// <summary>
        /// Gets or sets the namespace where the versions are defined.
        /// </summary>
        public string Namespace { get; set; } = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiVersionRangeBaseAttribute"/> class.
        /// </summary>
        public ApiVersionRangeBaseAttribute()
        {
            DefineVersionsConstructor();
        }

        /// <summary>
        /// Gets provider options.
        /// </summary>
        ApiVersionProviderOptions IApiVersionProvider.Options
        {
            get { return _options; }
        }

        /// <summary>
        /// Gets the api version provider options.
        /// </summary>
        protected ApiVersionProviderOptions Options
        {
            get { return _options; }
        }

        /// <summary>
        /// Gets or sets whether this instance is deprecated.
        /// </summary>
        public bool Deprecated
        {
            get { return (_options & ApiVersionProviderOptions.Deprecated) == ApiVersionProviderOptions.Deprecated; }
            set
            {
                if (value)
                {
                    _options = _options | ApiVersionProviderOptions.Deprecated;
                }
                else
                    _options = _options & ~ApiVersionProviderOptions.Deprecated;
            }
        }

        /// <summary>
        /// Gets the available version for this range.
        /// </summary>
        public IReadOnlyList<ApiVersion> Versions
        {
            get
            {
                return _versions.Value;
            }
        }

        /// <summary>
        /// Versions are resolved lazily on first read, because the attribute's From, To and
        /// Namespace are set by the property initializers after the constructor runs, and
        /// VersionConfiguration must be filled in before any range is evaluated.
        /// </summary>
        private void DefineVersionsConstructor()
        {
            _versions = new Lazy<IReadOnlyList<ApiVersion>>(() =>
            {
                IReadOnlyList<ApiVersion> versions = Build();

                // Ranges declared in another namespace are translated into main namespace versions
                // so that every service shares one numbering.
                if (Namespace != VersionConfiguration.Instance.MainNamespace)
                {
                    versions = VersionConfiguration.Instance.TryToConvertIntoMainNamespaceVersions(Namespace, versions);

                    // When no main version maps to the range, the placeholder "0.1" keeps the list
                    // non-empty, so the service is reachable under no real version. A range
                    // starting at "1.0" is left empty instead.
                    if (!versions.Any() && From != "1.0")
                    {
                        versions = new List<ApiVersion>() { ApiVersion.Parse(_unavailableVersion) };
                    }
                }

                return versions;
            });
        }

        /// <summary>
        /// Builds the declared range from the namespace's definitions. A missing From or To falls
        /// back to that namespace's minimum or maximum version.
        /// </summary>
        private IReadOnlyList<ApiVersion> Build()
        {
            ApiVersion fromApiVersion;
            ApiVersion toApiVersion;

            ApiVersionDefinitions versionDefinitions = VersionConfiguration.Instance.FindVersionDefinitions(Namespace);

            #region Handle From

            if (string.IsNullOrEmpty(From))
            {
                fromApiVersion = versionDefinitions.MinVersion;
            }
            else
            {
                fromApiVersion = ApiVersion.Parse(From);
            }

            #endregion

            #region Handle To

            if (string.IsNullOrEmpty(To))
            {
                toApiVersion = versionDefinitions.MaxVersion;
            }
            else
            {
                toApiVersion = ApiVersion.Parse(To);
            }

            #endregion

            // From must not exceed To. For example, From "2.0" with To "1.0" throws.
            if (fromApiVersion > toApiVersion)
            {
                throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "From version '{0}' is bigger than To version '{1}'.", fromApiVersion, toApiVersion));
            }

            // Duplicates are removed and the result is sorted ascending.
            return versionDefinitions.AllVersionsBetween(fromApiVersion, toApiVersion).Distinct().ToSortedReadOnlyList();
        }
    }
}
