using System.Collections.Generic;
using System.IO;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.IO
{
    /// <summary>
    /// Contrat implanté pour le traitement des fichier ou des dossiers.
    /// </summary>
    public interface IFileSystemInfoService<TFileSystemInfo> where TFileSystemInfo : FileSystemInfo
    {
        /// <summary>
        /// Vérifie si les deux dossiers ou fichiers ont le même chemin.
        /// </summary>
        BusinessResult CheckEquals(TFileSystemInfo fileSystemInfoA, TFileSystemInfo fileSystemInfoB);
        /// <summary>
        /// Vérifie si le fichier ou le dossier existe.
        /// </summary>
        BusinessResult CheckExists(TFileSystemInfo fileSystemInfo);
        /// <summary>
        /// Vérifie si le chemin retourné est toujours un dossier ou toujours un fichier.
        /// </summary>
        BusinessResult CheckMatchType(TFileSystemInfo fileSystemInfo);
        /// <summary>
        /// Essaye d'effacer le fichier ou le dossier.
        /// </summary>
        BusinessResult Delete(TFileSystemInfo fileSystemInfo);
        /// <summary>
        /// Supprime les fichiers et/ou dossiers de la liste.
        /// </summary>
        BusinessResult Delete(IEnumerable<TFileSystemInfo> fileSystemInfoList);
        /// <summary>
        /// Retourne un fichier ou un dossier à partir d'un chemin et s'assure du type de l'objet récupéré.
        /// </summary>
        /// <param name="path">Chemin relatif ou absolu.</param>
        /// <param name="checkExists">Vérifie que l'objet existe.</param>
        BusinessResult<TFileSystemInfo> GetFileSystemInfo(string path, bool checkExists);
        /// <summary>
        /// Retourne un ensemble de fichier à partir d'un ensemble de chemins.
        /// </summary>
        /// <param name="pathList">Chemins relatif ou absolu.</param>
        /// <param name="checkExists">Vérifie que les objets existe.</param>
        BusinessResult<IEnumerable<TFileSystemInfo>> GetFileSystemInfo(IEnumerable<string> pathList, bool checkExists);
    }
}
