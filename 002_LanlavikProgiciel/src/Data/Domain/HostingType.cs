using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Different domain hosting modes.
    /// </summary>
    public enum HostingType
    {
        /// <summary>
        /// Default  hosting type (from settings or other way...).
        /// </summary>
        [EnumValueDescription(null, "Default")]
        Default,
        /// <summary>
        /// Shared hosting.
        /// </summary>
        [EnumValueDescription(null, "Shared")]
        Shared,
        /// <summary>
        /// Dedicated hosting.
        /// </summary>
        [EnumValueDescription(null, "Dedicated")]
        Dedicated,
        [EnumValueDescription(null, "Cloud")]
        Cloud
    }
}
