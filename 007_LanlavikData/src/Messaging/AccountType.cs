using System;
using System.Runtime.Serialization;
using Lanlavik.Resources;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Type de compte.
    /// </summary>
    [DataContract]
    [EnumDescription("Messaging.Common")]
    public enum AccountType
    {
        /// <summary>
        /// Compte en émission (SMTP).
        /// </summary>
        [EnumValueDescription("MessagingClient", ResourcesSource.IWResources)]
        [EnumMember]
        MessagingClient = 0x00,
        /// <summary>
        /// Compte en réception (POP3)
        /// </summary>
        [EnumValueDescription("MessagingAddress", ResourcesSource.IWResources)]
        [EnumMember]
        MessagingAddress = 0x01,
    }
}
