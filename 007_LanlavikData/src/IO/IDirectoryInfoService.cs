using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.IO
{
    /// <summary>
    /// Contrat implantant les service IO à propos des dossiers.
    /// </summary>
    public interface IDirectoryInfoService : IFileSystemInfoService<DirectoryInfo>
    {
        /// <summary>
        /// Crée le dossier à partir du chemin souhaité.
        /// </summary>
        BusinessResult<DirectoryInfo> CreateDirectory(string path);
        /// <summary>
        /// Crée un sous-dossier n'existant pas à partir d'un chemin relatif.
        /// </summary>
        BusinessResult<DirectoryInfo> CreateSubDirectory(DirectoryInfo directoryInfo, string relativePath);
        /// <summary>
        /// Essaye d'effacer le dossier.
        /// </summary>
        BusinessResult Delete(DirectoryInfo directoryInfo, bool recursive);
        /// <summary>
        /// Retourne un dossier à partir d'un chemin.
        /// </summary>
        /// <param name="path">Chemin.</param>
        /// <param name="checkExists">Si "true", impose de retourner un dossier existant sur le serveur.</param>
        BusinessResult<DirectoryInfo> GetDirectoryInfo(string path, bool checkExists);
        /// <summary>
        /// Retourne un dossier prédéfinis par le système à partir de son identifiant.
        /// A cause de la variabilité du nom du dossier Application Data (fr "Application Data", gb "Documents and Settings" by example),
        /// l'appel à System.Environment.SpecialFolder nécessite venir du serveur Services.
        /// </summary>
        BusinessResult<DirectoryInfo> GetDirectoryInfo(Environment.SpecialFolder folder);
    }
}
