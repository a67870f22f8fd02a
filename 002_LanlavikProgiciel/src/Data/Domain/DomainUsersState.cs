using System.Runtime.Serialization;
using Lanlavik.Progiciel.Data;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Domain's users management state
    /// </summary>
    [DataContract]
    public enum DomainUsersState
    {
        /// <summary>
        /// Multi user enabled
        /// </summary>
        [EnumMember]
        MultiUser,
        /// <summary>
        /// Single user enabled, on one domain with password
        /// </summary>
        [EnumMember]
        SingleUserWithPass,
        /// <summary>
        /// Single user enabled, on one domain without password
        /// </summary>
        [EnumMember]
        SingleUserWithoutPass
    }
}
