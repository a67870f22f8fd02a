using System;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.DashBoard
{
    /// <summary>
    /// Arguments d'une action OpenWebUrl
    /// </summary>
    [DataContract]
    public class ActionOpenWebUrlArguments
    {
        /// <summary>
        /// Obtient ou définit l'Url Web: LifeOfficeConnect, ForumLanlavik...
        /// </summary>
        [DataMember]
        public Uri WebUrl { get; set; }
    }
}
