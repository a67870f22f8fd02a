#region Using directives

using System.Runtime.Serialization;

#endregion

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Description d'un interlocuteur de correspondance electronique sous la forme d'une classe serializable.
    /// </summary>
    [DataContract(Namespace = "")]
    public class TSerializableMailRecipient
    {
        /// <summary>
        /// Type d'adresse.
        /// </summary>
        [DataMember(Order = 0)]
        public string AddressesType
        {
            // Every member carries an explicit Order, so the serialized element order is fixed by
            // these numbers and not by the alphabetical default.
            set;
            get;
        }

        /// <summary>
        /// Adresse correspondant a l'interlocuteur de correspondance electronique.
        /// </summary>
        [DataMember(Order = 1)]
        public string Address
        {
            set;
            get;
        }

        /// <summary>
        /// TO, CC ou BCC.
        /// </summary>
        [DataMember(Order = 2)]
        public string Kind
        {
            // Kind is a free string; nothing here restricts it to the TO, CC or BCC values named
            // above.
            set;
            get;
        }

        /// <summary>
        /// Nom de l'interlocuteur de correspondance electronique.
        /// </summary>
        [DataMember(Order = 3)]
        public string Name
        {
            set;
            get;
        }
    }
}
