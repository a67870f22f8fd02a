using System.Collections.ObjectModel;
using Lanlavik.IO;

namespace Lanlavik {
    /// <summary>
    /// Classe comportant la commande de gravure avec redirection sur la gravure avec un dll externe.
    /// Permet de limiter les incompatibilité au usage IW.
    /// </summary>
    internal class FrameworkBurningBase : IBurningBase {
        /// <summary>
        /// Méthode permettant d'ajouter un fichier à la liste des fichiers à graver.
        /// </summary>
        /// <param name="fileName">Nom du fichier à graver (avec chemin).</param>
        /// <param name="listItems">Liste ObjectModel Collection des fichiers à graver</param>
        public void AddFile(string fileName, Collection<object> listItems) {
            // GetTotalMediaSize casts every entry to IMediaItem, so anything put in listItems must
            // implement it.
            FileItem mediaItem = new FileItem(fileName);
            listItems.Add(mediaItem);
        }

        /// <summary>
        /// Méthode permettant d'ajouter un dossier à la liste des fichiers à graver.
        /// </summary>
        /// <param name="path">Chemin du dossier à graver (avec chemin).</param>
        /// <param name="listItems">Liste ObjectModel Collection des fichiers à graver</param>
        public void AddFolder(string path, Collection<object> listItems) {
            DirectoryItem mediaItem = new DirectoryItem(path);
            listItems.Add(mediaItem);
        }

        /// <summary>
        /// Méthode permettant de récuperer la taille dans la liste des media à graver.
        /// </summary>
        /// <param name="listItems">Liste ObjectModel Collection des media à vérifier</param>
        /// <returns>
        /// La taille en Output.
        /// </returns>
        public long GetTotalMediaSize(Collection<object> listItems) {
            long ResultSize = 0;
            // The foreach casts each element, so an entry that is not an IMediaItem throws
            // InvalidCastException. An empty list gives 0.
            foreach (IMediaItem item in listItems) {
                ResultSize += item.SizeOnDisc;
            }
            return ResultSize;
        }
    }
}
