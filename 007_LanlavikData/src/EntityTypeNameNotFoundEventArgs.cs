using System;

namespace Lanlavik.Data
{
    /// <summary>
    /// Arguments de l'événement déclenché lorsqu'un nom de type d'entité n'est pas trouvé.
    /// </summary>
    public class EntityTypeNameNotFoundEventArgs : EventArgs
    {
        /// <summary>
        /// Obtient le nom du type non trouvé.
        /// </summary>
        public string NotFoundTypeName { get; internal set; }

        /// <summary>
        /// Obtient ou définit le nom du type de remplacement.
        /// </summary>
        public string ReplacementTypeName { get; set; }
    }
}
