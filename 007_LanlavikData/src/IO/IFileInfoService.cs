using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Lanlavik.Data.IO
{
	/// <summary>
	/// Contrat implantant les service IO à propos des fichiers.
	/// </summary>
	public interface IFileInfoService : IFileSystemInfoService<FileInfo>
	{
		/// <summary>
		/// Copie les caractéristiques du fichier dans un autre fichier.
		/// </summary>
		BusinessResult<IDictionary<FileInfo, FileInfo>> Copy(string sourceFileName, string destFileName);
		/// <summary>
		/// Copie les caractéristiques du fichier dans un autre fichier.
		/// </summary>
		BusinessResult<IDictionary<FileInfo, FileInfo>> Copy(FileInfo sourceFileInfo, string destFileName);
		/// <summary>
		/// Copie les caractéristiques du fichier dans un autre fichier.
		/// </summary>
		BusinessResult<IDictionary<FileInfo, FileInfo>> Copy(FileInfo sourceFileInfo, FileInfo destFileInfo);
		/// <summary>
		/// Copie les caractéristiques du fichier dans un dossier.
		/// </summary>
		BusinessResult<IDictionary<FileInfo, FileInfo>> Copy(FileInfo sourceFileInfo, DirectoryInfo destDirectoryInfo);
		/// <summary>
		/// Copie les caractéristiques du fichier dans un dossier.
		/// </summary>
		BusinessResult<IDictionary<FileInfo, FileInfo>> Copy(IEnumerable<string> sourceFileNameList, string destDirectoryName);
		/// <summary>
		/// Retourne un fichier à partir d'un chemin.
		/// </summary>
		BusinessResult<FileInfo> GetFileInfo(string fileName, bool checkExists);
		/// <summary>
		/// Retourne un fichier à partir d'un chemin.
		/// </summary>
		BusinessResult<IEnumerable<FileInfo>> GetFileInfo(IEnumerable<string> fileNameList, bool checkExists);
		/// <summary>
		/// Retourne un nouveau nom pour le fichier.
		/// </summary>
		BusinessResult<FileInfo> GetNewFileName(FileInfo fileInfo);
		/// <summary>
		/// Retourne un nouveau nom pour le fichier.
		/// </summary>
		BusinessResult<FileInfo> GetNewIndexedFileName(FileInfo fileInfo);
		/// <summary>
		/// Retourne un nom de fichier sur que Windows pourra prendre.
		/// </summary>
		BusinessResult<string> GetSafeFileName(FileInfo fileInfo);
		/// <summary>
		/// Déplace les caractéristiques du fichier dans un autre fichier.
		/// </summary>
		BusinessResult<FileInfo> Move(string sourceFileName, string destFileName);
		/// <summary>
		/// Déplace les caractéristiques du fichier dans un autre fichier.
		/// </summary>
		BusinessResult<FileInfo> Move(FileInfo sourceFileInfo, string destFileName);
		/// <summary>
		/// Déplace les caractéristiques du fichier dans un autre fichier.
		/// </summary>
		BusinessResult<FileInfo> Move(FileInfo sourceFileInfo, FileInfo destFileInfo);
		/// <summary>
		/// Déplace les caractéristiques du fichier dans un dossier.
		/// </summary>
		BusinessResult<FileInfo> Move(FileInfo sourceFileInfo, DirectoryInfo destDirectoryInfo);
		/// <summary>
		/// Déplace les caractéristiques du fichier dans un dossier.
		/// </summary>
		BusinessResult<IEnumerable<FileInfo>> Move(IEnumerable<string> sourceFileNameList, string destDirectoryName);
	}
}
