namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Parcours d'un jeu de données par signets (numéros de lignes), avec recherche sur une clé.
    /// </summary>
    public interface IDataBrowser
    {
        /// <summary>Les signets de toutes les lignes, dans l'ordre de la clé courante.</summary>
        int[] GetBookmarks();
        /// <summary>Signet de la ligne courante.</summary>
        int CurrentBookmark { get; }
        /// <summary>Se place sur une ligne.</summary>
        void GotoRow(int bookmark);
        /// <summary>Nom du champ clé des recherches.</summary>
        string KeyName { get; set; }
        /// <summary>Indique si le champ clé peut changer.</summary>
        bool KeyNameCanChange { get; }
        /// <summary>Se place sur la ligne dont la clé vaut la valeur donnée.</summary>
        bool FindKey(string key);
        /// <summary>Se place sur la première ligne dont la clé commence par la valeur donnée.</summary>
        bool FindKeyPartial(string key);
        /// <summary>Relit les données.</summary>
        void Refresh();
    }
}
