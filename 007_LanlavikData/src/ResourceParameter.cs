using System.Resources;
using System.Runtime.Caching;

namespace Lanlavik.Data
{
    /// <summary>
    /// Plain data holder; nothing is validated.
    /// </summary>
    public class ResourceParameter
    {
        /// <summary>
        /// The resource id
        /// </summary>
        public string ResourceId { get; set; }
        /// <summary>
        /// The language Id
        /// </summary>
        public string LanguageId { get; set; }
        /// <summary>
        /// The country Id
        /// </summary>
        public string CountryId { get; set; }
        /// <summary>
        /// The resource value
        /// </summary>
        public string ResourceValue { get; set; }
        /// <summary>
        /// The target
        /// </summary>
        public string Target { get; set; }
    }
}
