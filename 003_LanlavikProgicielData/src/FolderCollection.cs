using System;
using System.Collections;

namespace Lanlavik.Progiciel.Data
{
    /// <summary>
    /// Liste de <see cref="Folder"/>
    /// </summary>
    public class FolderCollection : CollectionBase
    {
        #region Fields

        /// <summary>
        /// Passed to every folder this collection creates so that each can build its path.
        /// </summary>
        private readonly FolderManager _owner;

        #endregion

        internal FolderCollection(FolderManager owner)
        {
            this._owner = owner;
        }

        /// <summary>
        /// Obtient, en lecture seule, la référence d'un <see cref="Folder"/> par son code.
        /// </summary>
        /// <param name="code">Code du dossier</param>
        /// <value>La référence d'un <see cref="Folder"/> par son code.</value>
        public Folder this[String code]
        {
            get
            {
                // Returns null when no folder has this code, rather than throwing.
                return IndexOf(code);
            }
        }

        /// <summary>
        /// Indexeur de la collection
        /// </summary>
        public Folder this[int index]
        {
            get
            {
                // Throws ArgumentOutOfRangeException for an index outside the list.
                return (Folder)List[index];
            }
        }

        /// <summary>
        /// Permet l'insertion d'un <see cref="Folder"/> à la collection.
        /// </summary>
        /// <param name="index">Indice d'insertion</param>
        /// <param name="value">Folder</param>
        protected override void OnInsert(int index, Object value)
        {
            base.OnInsert(index, value);
        }

		/// <summary>
		/// Ajoute un <see cref="Folder"/> à la collection.
		/// </summary>
		/// <param name="code">Code du dossier.</param>
		/// <returns>Un objet <see cref="Folder"/> ajouté à la collection.</returns>
		public Folder Add(string code)
		{
			// List.Add returns the new position, which is used to hand back the inserted folder.
			return (Folder)List[List.Add(new Folder(this._owner, code))];
		}

		/// <summary>
		/// Ajoute un <see cref="Folder"/> à la collection.
		/// </summary>
		/// <returns>Un objet <see cref="Folder"/> ajouté à la collection.</returns>
		public Folder Add()
		{
			// Created without a code, so Path and DirectoryName stay null until Code or
			// DirectoryName is set.
			return (Folder)List[List.Add(new Folder(this._owner))];
		}

        /// <summary>
        /// Retourne le premier Folder correspondant au code
        /// </summary>
        /// <param name="code">Code du dossier</param>
        /// <returns>Le dossier trouvé, ou <b>null</b>.</returns>
        public Folder IndexOf(String code)
        {
            foreach (Folder folder in List)
            {
                // Exact, case-sensitive match, unlike the manager's searches; a folder with a null
                // code throws here.
                if (folder.Code.Equals(code))
                {
                    return folder;
                }
            }
            return null;
        }

        /// <summary>
        /// Retourne l'indice de premier Folder correspondant
        /// </summary>
        /// <param name="folder">Folder à rechercher</param>
        public int IndexOf(Folder folder)
        {
            // Reference lookup; returns -1 when the folder is not in the list.
            return List.IndexOf(folder);
        }

        /// <summary>
        /// Copy tous les dossiers à la collection sur un tableau.
        /// </summary>
        /// <param name="array">Tableau</param>
        /// <param name="index">Indice de copie initiale dans le tableau</param>
        protected void CopyTo(Folder[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Supprime le premier Folder correspondant
        /// </summary>
        /// <param name="value">Folder</param>
        protected void Remove(Folder value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// Insérer un folder à la liste
        /// </summary>
        /// <param name="index">Indice d'insert</param>
        /// <param name="value">Folder</param>
        protected void Insert(int index, Folder value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Verifie si il est dans la liste
        /// </summary>
        /// <param name="value">Folder</param>
        public bool Contains(Folder value)
        {
            return List.Contains(value);
        }
    }
}
