using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace Lanlavik.Web.Http.Serialization
{
    /// <summary>
    /// Implementation of <see cref="DefaultContractResolver"/> &amp; <see cref="CamelCasePropertyNamesContractResolver"/> to handles
    /// customizable property serialization.
    /// </summary>
    public class CustomizableContractResolver : CamelCasePropertyNamesContractResolver
    {
        #region fields

        /// <summary>
        /// Root of the filter chain. It passes properties through unchanged, and the filters added
        /// later hang off its Next.
        /// </summary>
        SerializationFilter _filter = new SerializationFilter();

        #endregion

        #region constructors

        /// <summary>
        /// Single shared instance, because Json.NET caches contracts per resolver and filters are
        /// registered once on this one.
        /// </summary>
        static CustomizableContractResolver()
        {
            Instance = new CustomizableContractResolver();
        }

        private CustomizableContractResolver()
        {
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the singleton instance of the <see cref="CustomizableContractResolver"/>.
        /// </summary>
        public static CustomizableContractResolver Instance { get; private set; }

        #endregion

        #region methods

        internal void Add(SerializationFilter filter)
        {
            _filter.AddToEnd(filter);
        }

        /// <summary>
        /// Replaces the whole chain. Contracts already cached by the resolver keep the predicates
        /// they were built with.
        /// </summary>
        internal void ClearFilters()
        {
            _filter = new SerializationFilter();
        }

        /// <summary>
        /// Creates a <see cref="JsonProperty"/> using the <see cref="T:System.Reflection.MemberInfo"/>.
        /// And filters its <see cref="JsonProperty.ShouldSerialize" />.
        /// </summary>
        /// <param name="member">The <see cref="T:System.Reflection.MemberInfo"/> to create a <see cref="T:JsonProperty"/> for.</param>
        /// <param name="memberSerialization">The member's parent <see cref="MemberSerialization"/>.</param>
        /// <returns>
        /// A filtered create <see cref="T:JsonProperty"/> for the given <see cref="T:System.Reflection.MemberInfo"/>.
        /// </returns>
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty jProperty = base.CreateProperty(member, memberSerialization);

            // Each filter in the chain may attach a ShouldSerialize predicate to the property.
            return _filter.Filter(member, jProperty);
        }

        #endregion
    }
}
