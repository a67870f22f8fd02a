using System.Collections.Generic;
using System.Runtime.Serialization;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.HelpVideos
{
    /// <summary>
    /// La classe permet de stocker le lien d'une vidéo d'Aide
    /// </summary>
    [DataContract]
    public class VideoLink
    {
        /// <summary>
        /// Plain data holder serialized by DataContract; every member may be null or zero as
        /// received, nothing here validates the values.
        /// </summary>
        private int _videoId;
        private string _title;
        private string _url;
        private string _videoAttributes;

        ///<summary> Id de la vidéo</summary>
        [DataMember]
        public int VideoId
        {
            get { return _videoId; }
            set { _videoId = value; }
        }

        ///<summary> Titre de la vidéo</summary>
        [DataMember]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        ///<summary> Lien URL de la vidéo dans le client Webacces stocké sur le serveur</summary>
        [DataMember]
        public string URL
        {
            get { return _url; }
            set { _url = value; }
        }

        ///<summary> Attribut en plus utile pour la gestion de l'application. Mise en forme sous forme d'un seul champ : NomAttribut:ListeDeValeursSéparéesParUnSeulCaractère,NomAttribut2... :
        /// exemple : tag1:val11;val12;val13,tag2:val21;val22;val23
        /// </summary>
        [DataMember]
        public string VideoAttributes
        {
            // Stored and returned as one raw string; splitting on ',' between tags, ':' after the
            // name and ';' between values is left to callers.
            get { return _videoAttributes; }
            set { _videoAttributes = value; }
        }
    }

    /// <summary>
    /// La classe regroupe une liste de vidéos associée à une fonctionnalité de l'application identifiée par un id de fonctionnalité
    /// </summary>
    [DataContract]
    public class VideoLinksList
    {
        #region Membres privés

        /// <summary>
        /// Marked as Key, so two lists with the same feature id are taken as the same entry.
        /// </summary>
        private string _featureId;

        #endregion

        #region Accesseurs

        /// <summary>
        /// Identifiant unique de la fonctionnalité correspondant à la liste de vidéos
        /// </summary>
        [DataMember, Key]
        public string FeatureId
        {
            get { return _featureId; }
            set { _featureId = value; }
        }

        /// <summary>
        /// Liste de vidéos liées à une fonctionnalité (identifiée par FeatureId)
        /// </summary>
        [DataMember]
        public List<VideoLink> Videos
        {
            // Starts as an empty list, but the setter accepts null, so a caller or deserialization
            // can still leave it null.
            get { return _videos; }
            set { _videos = value; }
        }

        #endregion

        #region Membres privés

        /// <summary>
        /// Liste de vidéos liées à une fonctionnalité (identifiée par FeatureId)
        /// </summary>
        private List<VideoLink> _videos = new List<VideoLink>();

        #endregion
    }
}
