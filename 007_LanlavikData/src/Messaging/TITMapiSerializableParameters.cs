#region Using directives

using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Contient les informations necessaires a serializer les arguments utilises pour la fonction d'envois de courrier avec une pieces jointes par le biais d'un programme exterieur autre
    /// que pour le controleur confortable 
    /// </summary>
    [DataContract(Namespace = "")]
    public class TITMapiSerializableParameters
    {
        /// <summary>
        /// Pieces jointes du courrier electronique
        /// </summary>
        [DataMember(Order = 0)]
        public Attachements Attachements { get; set; }

        /// <summary>
        /// Corps du courrier electronique
        /// </summary>
        [DataMember(Order = 1)]
        public string Body { get; set; }

        /// <summary>
        /// Destinataires du message
        /// </summary>
        [DataMember(Order = 2)]
        public List<TSerializableMailRecipient> Recipients { get; set; }
        
        /// <summary>
        /// Sujet du courrier electronique
        /// </summary>
        [DataMember(Order = 3)]
        public string Subject { get; set; }

        /// <summary>
        /// Indique s'il faut afficher ou non la fenetre d'edition standard du logiciel de messagerie
        /// </summary>
        [DataMember(Order = 4)]
        public bool ShowDialog { get; set; }
    }

    /// <summary>
    /// Une collection d'attachements du courrier electronique
    /// </summary>
    [CollectionDataContract(Namespace = "")]
    public class Attachements : List<string>
    {
    }
}
