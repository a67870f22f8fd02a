using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Permet d'identifier un utilisateur pour la connexion
    /// et de lui associer sa base de données.
    /// </summary>
    [DataContract]
    public class UserLocation
    {
        [DataMember]
        public User LocatedUser { get; set; }

        /// <summary>
        /// El label de la base de donnée.
        /// </summary>
        [DataMember]
        public string DataSetLabel { get; set; }
    }
}
