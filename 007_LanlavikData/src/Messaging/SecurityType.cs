using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Lanlavik.Resources;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Types de sécurités.
    /// </summary>
    [DataContract]
    [EnumDescription("Messaging.Common")]
    public enum SecurityType
    {
        /// <summary>
        /// Aucune sécurité.
        /// </summary>
        [EnumValueDescription("None", ResourcesSource.IWResources)]
        [EnumMember]
        None = 0,
        /// <summary>
        /// Sécurisation par SSL.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SSL")]
        [EnumValueDescription("SSL", ResourcesSource.IWResources)]
        [EnumMember]
        SSL = 1,
        /// <summary>
        /// Sécurisation par TLS.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "TLS")]
        [EnumValueDescription("TLS", ResourcesSource.IWResources)]
        [EnumMember]
        TLS = 2,
    }
}
