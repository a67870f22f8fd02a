using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Lanlavik.Resources;

namespace Lanlavik.Data.AdvancedFilter
{
    /// <summary>
    /// Enumeration des opérateurs
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Operator", Justification = "Le nom est inscrit dans la base, on ne peut pas le modifier")]
    [DataContract]
    [EnumDescription("AdvancedFilter.AdvancedFilter")]
    public enum Operator
    {
        /// <summary>
        /// ET
        /// </summary>
        [EnumMember]
        [EnumValueDescription("And", ResourcesSource.IWResources)]
        And = 0x00,
        /// <summary>
        /// OU
        /// </summary>
        [EnumMember]
        [EnumValueDescription("Or", ResourcesSource.IWResources)]
        Or = 0x01,
    }
}
