/*
 * Copies and moves files and reports each outcome in a BusinessResult, turning the I/O exceptions
 * it catches into typed errors instead of letting them escape. Callers reach the operations only
 * through the explicit IFileInfoService members at the end, which relay to the protected and
 * private overloads. Each Copy and Move entry point narrows its arguments step by step. A source
 * name is resolved to an existing FileInfo. A destination name is resolved, and if it names a
 * directory the source file name is appended to it. The FileInfo-to-FileInfo overload then does
 * the work, taking a fresh indexed name from the virtual GetNewFileName or Rename hook when the
 * target file already exists.
 */
namespace Lanlavik.Data.IO
{
    using Lanlavik;
    using Lanlavik.Data.Internal;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security;
    /// <summary>
    /// Représente un service pour les informations de fichier.
    /// </summary>
    public class FileInfoService : InternalFileSystemInfoService<FileInfo>, IFileInfoService
    {
        #region Constructeur 

        /// <summary>
        /// Initialise une instance de FileInfoService.
        /// </summary>
        public FileInfoService()
        {
        }

        #endregion

        #region “Template method” dans “Submarine Pattern”

        /// <summary>
        /// Vérifie si le type physique correspond au type attendu.
        /// </summary>
        /// <param name="fileSystemInfo">Informations sur l'élément en cours de traitement.</param>
        /// <returns>Résultat de la vérification du type.</returns>
        protected override BusinessResult CheckMatchType(FileInfo fileSystemInfo)
        {
            // A null argument throws instead of becoming a result error. A file that is missing on
            // disk is a separate case, handled below without an exception.
            if (fileSystemInfo == null)
            {
                throw new ArgumentNullException("fileSystemInfo");
            }

            BusinessResult checkMatchTypeResult = new BusinessResult();

            // FileInfo.Attributes yields -1 when the path does not exist, and that value has every
            // flag bit set. Without the first test, a missing path would look like a directory. As
            // written, only an existing directory is reported as a mismatch.
            if (fileSystemInfo.Attributes != (FileAttributes)(-1)
                && fileSystemInfo.Attributes.HasFlag(FileAttributes.Directory))
            {
                // The string-destination Copy and Move overloads look for this error kind with
                // HasViolations. When it is present they clear it and treat the path as a folder
                // to copy or move into.
                checkMatchTypeResult.AddError(
                    BusinessErrorKinds.IORef.NotMatchFileName,
                    ResourceTypes.Framework,
                    "IO.FileInfoHelper.NotMatchFileName",
                    fileSystemInfo.FullName);
            }

            // No error is added for a regular file or for a path that does not exist yet, so both
            // count as matching.
            return checkMatchTypeResult;
        }

        /// <summary>
        /// Créer une instance de FileInfo.
        /// </summary>
        /// <param name="path">Chemin du fichier que la classe va encapsuler.</param>
        /// <returns>Instante de FileInfo.</returns>
        protected override FileInfo CreateInstance(string path)
        {
            // Constructing a FileInfo does not require the file to exist, so destination paths for
            // files not yet created can be wrapped here.
            return new FileInfo(path);
        }

        /// <summary>
        /// Copy by source name. The source must exist, because the lookup passes checkExists true;
        /// otherwise only the lookup errors are returned and nothing is copied.
        /// </summary>
        private BusinessResult<IDictionary<FileInfo, FileInfo>> Copy(string sourceFileName, string destFileName)
        {
            var copyResult = new BusinessResult<IDictionary<FileInfo, FileInfo>>();

            var checkExists = true;
            var getFileInfoResult = this.GetFileInfo(sourceFileName, checkExists);
            copyResult.Merge(getFileInfoResult);

            // Both success and a non-null FileInfo are required before going on. After a failed
            // lookup, copyResult.Value stays unset and carries the lookup errors.
            if (getFileInfoResult.IsSuccess && getFileInfoResult.Value != null)
            {
                var copyDictResult = this.Copy(getFileInfoResult.Value, destFileName);
                copyResult.Merge(copyDictResult);
                // Value is assigned separately after Merge, so the dictionary produced by the
                // inner copy becomes this method's payload.
                copyResult.Value = copyDictResult.Value;
            }

            return copyResult;
        }

        /// <summary>
        /// Copy to a destination name. The name may denote a file to create or replace, or an
        /// existing directory to copy into.
        /// </summary>
        private BusinessResult<IDictionary<FileInfo, FileInfo>> Copy(FileInfo sourceFileInfo, string destFileName)
        {
            var copyResult = new BusinessResult<IDictionary<FileInfo, FileInfo>>();

            // The destination is resolved without an existence check, because it is normally a
            // file that the copy is about to create.
            var checkExists = false;
            var getFileInfoResult = this.GetFileInfo(destFileName, checkExists);
            copyResult.Merge(getFileInfoResult);

            // Value is tested rather than IsSuccess. This lets a lookup whose only problem is the
            // NotMatchFileName violation still reach the directory branch below.
            if (getFileInfoResult.Value != null)
            {
                var destFileInfo = getFileInfoResult.Value;

                // A directory at the destination path shows up as NotMatchFileName. The violation
                // is cleared so it does not fail the overall result, and the copy is redirected
                // into that directory.
                if (copyResult.HasViolations(BusinessErrorKinds.IORef.NotMatchFileName))
                {
                    copyResult.Clear(BusinessErrorKinds.IORef.NotMatchFileName);
                    // IsSuccess is checked again after clearing, because the lookup may have
                    // reported other errors besides the mismatch, and those still stop the copy.
                    if (copyResult.IsSuccess)
                    {
                        // The destination's full path is reused as the directory name. For
                        // example, copying a.txt to C:\Out, where C:\Out is a folder, builds a
                        // DirectoryInfo for C:\Out, and the DirectoryInfo overload places the file
                        // at C:\Out\a.txt.
                        var directoryName = destFileInfo.FullName;
                        var directoryCheckExists = false;
                        var getDirectoryInfoResult = DirectoryInfoHelper.GetDirectoryInfo(directoryName, directoryCheckExists);
                        copyResult.Merge(getDirectoryInfoResult);

                        if (getDirectoryInfoResult.IsSuccess && getDirectoryInfoResult.Value != null)
                        {
                            var copyDictResult = this.Copy(sourceFileInfo, getDirectoryInfoResult.Value);
                            copyResult.Merge(copyDictResult);
                            copyResult.Value = copyDictResult.Value;
                        }
                    }
                }
                else if (copyResult.IsSuccess)
                {
                    // A regular-file destination goes straight to the FileInfo overload, which
                    // handles the same-file and already-existing cases.
                    var copyDictResult = this.Copy(sourceFileInfo, destFileInfo);
                    copyResult.Merge(copyDictResult);
                    copyResult.Value = copyDictResult.Value;
                }
            }

            return copyResult;
        }

        /// <summary>
        /// Copier un fichier vers un nouveau fichier.
        /// </summary>
        /// <param name="sourceFileInfo">Informations du fichier source.</param>
        /// <param name="destFileInfo">Informations du nouveau fichier.</param>
        /// <returns>Résultat du résultat de l'opération.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Raison : Les exceptions spécifiques apportent toutes le même résultat lors de l'opération de copie.")]

        protected BusinessResult<IDictionary<FileInfo, FileInfo>> Copy(FileInfo sourceFileInfo, FileInfo destFileInfo)
        {
            // Null arguments throw rather than becoming result errors, matching the other
            // FileInfo-based overloads.
            if (sourceFileInfo == null)
            {
                throw new ArgumentNullException("sourceFileInfo");
            }

            if (destFileInfo == null)
            {
                throw new ArgumentNullException("destFileInfo");
            }

            var copyResult = new BusinessResult<IDictionary<FileInfo, FileInfo>>();
            // The dictionary is created before the try block so it can be filled inside it. It
            // maps the source FileInfo to the FileInfo of the resulting copy and holds at most one
            // entry here.
            copyResult.Value = new Dictionary<FileInfo, FileInfo>();

            try
            {
                // When CheckEquals succeeds for the two paths, no copy is made and the file is
                // left untouched. The pair is still recorded, so callers get a mapping.
                var checkEqual = InternalFileSystemInfoHelper<FileInfo, IFileInfoService, FileInfoService>.CheckEquals(
                    sourceFileInfo,
                    destFileInfo);
                if (checkEqual.IsSuccess)
                {
                    copyResult.Value.Add(sourceFileInfo, destFileInfo);
                }
                else
                {
                    // An existing destination is not overwritten in place. A new name comes from
                    // the virtual GetNewFileName, which by default searches for the first free
                    // indexed name in the same folder.
                    if (CheckExists(destFileInfo).IsSuccess)
                    {
                        var getNewFileNameResult = this.GetNewFileName(destFileInfo);
                        copyResult.Merge(getNewFileNameResult);
                        // If naming fails, the original destination stays in destFileInfo, but the
                        // merged errors make IsSuccess false, so the copy below is skipped.
                        if (getNewFileNameResult.IsSuccess)
                        {
                            destFileInfo = getNewFileNameResult.Value;
                        }
                    }

                    if (copyResult.IsSuccess && destFileInfo != null)
                    {
                        string destFileName = destFileInfo.FullName;
                        // overwrite is true so that CopyTo does not fail if a file appears at the
                        // chosen name between the existence check and the copy. Normally that name
                        // was just found to be free.
                        bool overwrite = true;
                        FileInfo copiedFileInfo = sourceFileInfo.CopyTo(destFileName, overwrite);
                        // The value recorded is the FileInfo returned by CopyTo, which describes
                        // the new file, not the destFileInfo object that was passed in.
                        copyResult.Value.Add(sourceFileInfo, copiedFileInfo);
                    }
                }
            }
            catch (ArgumentNullException exception)
            {
                // Each caught exception becomes a distinct error kind. Apart from this one, each
                // handler appends the destination path to the exception message. Handler order is
                // required: ArgumentNullException must precede its base ArgumentException, and
                // DirectoryNotFoundException and PathTooLongException must precede their base
                // IOException, or the code would not compile.
                copyResult.AddError(BusinessErrorKinds.IORef.ArgumentNullError, exception.Message);
            }
            catch (SecurityException exception)
            {
                // The message reads: exception text, a space, a line break, then the destination
                // in quotes and parentheses. For example: Access denied., line break,
                // ("C:\Out\a.txt").
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\")",
                    exception.Message,
                    Environment.NewLine,
                    destFileInfo.FullName);
                copyResult.AddError(BusinessErrorKinds.IORef.SecurityError, message);
            }
            catch (ArgumentException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\")",
                    exception.Message,
                    Environment.NewLine,
                    destFileInfo.FullName);
                copyResult.AddError(BusinessErrorKinds.IORef.ArgumentError, message);
            }
            catch (DirectoryNotFoundException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\")",
                    exception.Message,
                    Environment.NewLine,
                    destFileInfo.FullName);
                copyResult.AddError(BusinessErrorKinds.IORef.CopyDirectoryNotFoundError, message);
            }
            catch (PathTooLongException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\")",
                    exception.Message,
                    Environment.NewLine,
                    destFileInfo.FullName);
                copyResult.AddError(BusinessErrorKinds.IORef.PathTooLongError, message);
            }
            catch (IOException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\")",
                    exception.Message,
                    Environment.NewLine,
                    destFileInfo.FullName);
                // Any other IOException, such as a destination locked by another process, is
                // reported as CopyIOError.
                copyResult.AddError(BusinessErrorKinds.IORef.CopyIOError, message);
            }
            catch (UnauthorizedAccessException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\")",
                    exception.Message,
                    Environment.NewLine,
                    destFileInfo.FullName);
                copyResult.AddError(BusinessErrorKinds.IORef.UnauthorizedAccessError, message);
            }
            catch (NotSupportedException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\")",
                    exception.Message,
                    Environment.NewLine,
                    destFileInfo.FullName);
                copyResult.AddError(BusinessErrorKinds.IORef.NotSupportedError, message);
            }

            // A failed result always has a null Value here, even if the dictionary had already
            // been created. Callers must check IsSuccess before reading the mapping.
            if (!copyResult.IsSuccess)
            {
                copyResult.Value = null;
            }

            return copyResult;
        }

        /// <summary>
        /// Copier un fichier dans un nouveau fichier.
        /// En cas de conflit de nom, une nouvelle indexation est appliquée au fichier cible.
        /// Ex : monDocument.docx (358 Ko), monDocument(1).docx (358 Ko), monDocument(2).docx (358 Ko), etc.
        /// </summary>
        /// <param name="sourceFileInfo">Informations du fichier source.</param>
        /// <param name="destDirectoryInfo">Informations du répertoire de destination.</param>
        /// <returns>Résultat de l'opération.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Raison : Les exceptions spécifiques apportent toutes le même résultat lors de l'opération de copie.")]

        protected BusinessResult<IDictionary<FileInfo, FileInfo>> Copy(FileInfo sourceFileInfo, DirectoryInfo destDirectoryInfo)
        {
            if (sourceFileInfo == null)
            {
                throw new ArgumentNullException("sourceFileInfo");
            }

            if (destDirectoryInfo == null)
            {
                throw new ArgumentNullException("destDirectoryInfo");
            }

            var result = new BusinessResult<IDictionary<FileInfo, FileInfo>>();

            try
            {
                // The copy keeps the source's file name. For example, source C:\In\a.txt and
                // directory C:\Out give C:\Out\a.txt, which then goes back through the
                // destination-name overload, so an existing C:\Out\a.txt is handled by renaming.
                string destDirectoryFullName = destDirectoryInfo.FullName;
                string sourceFileInfoName = sourceFileInfo.Name;
                string combinedPaths = Path.Combine(destDirectoryFullName, sourceFileInfoName);
                // result is replaced by the nested call's result, including its errors and value.
                // If Path.Combine throws first, the handlers below add errors to the empty result
                // created above instead.
                result = this.Copy(sourceFileInfo, combinedPaths);
            }
            catch (ArgumentNullException ex)
            {
                result.AddError(BusinessErrorKinds.IORef.ArgumentNullError, ex.Message);
            }
            catch (ArgumentException ex)
            {
                // The message names the destination directory, because the combined path could not
                // be built.
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\")",
                    ex.Message,
                    Environment.NewLine,
                    destDirectoryInfo.FullName);
                result.AddError(BusinessErrorKinds.IORef.ArgumentError, message);
            }

            return result;
        }

        /// <summary>
        /// Batch copy into one directory. The destination name must first pass the directory
        /// helper's CheckMatchType; after that, each source name is copied independently.
        /// </summary>
        private BusinessResult<IDictionary<FileInfo, FileInfo>> Copy(IEnumerable<string> sourceFileNameList, string destDirectoryName)
        {
            var copyResult = new BusinessResult<IDictionary<FileInfo, FileInfo>>();

            var checkMatchTypeResult = InternalFileSystemInfoHelper<DirectoryInfo, IDirectoryInfoService, DirectoryInfoService>.CheckMatchType(
                destDirectoryName);
            copyResult.Merge(checkMatchTypeResult);

            var copiedFileList = new Dictionary<FileInfo, FileInfo>();
            // If the directory check reported an error, the loop is skipped, no source is touched,
            // and an empty dictionary is returned with those errors.
            if (copyResult.IsSuccess)
            {
                // A failed file does not stop the loop: its errors are merged and the next name is
                // tried. The batch Move below instead stops at the first failure.
                foreach (var sourceFileName in sourceFileNameList)
                {
                    var copyFileResult = this.Copy(sourceFileName, destDirectoryName);
                    copyResult.Merge(copyFileResult);

                    if (copyFileResult.IsSuccess && copyFileResult.Value != null)
                    {
                        // Successful pairs are gathered by rebuilding the dictionary with Union.
                        // For example, after copying a.txt and b.txt it holds two entries.
                        // ToDictionary throws ArgumentException if two pairs share a key but have
                        // different values.
                        copiedFileList =
                            copiedFileList.Union(copyFileResult.Value).ToDictionary(dict => dict.Key, dict => dict.Value);
                    }
                }
            }

            // Value is set even when some copies failed, so callers see which files were copied
            // alongside the merged errors.
            copyResult.Value = copiedFileList;
            return copyResult;
        }

        /// <summary>
        /// Récupérer les informations d'un fichier.
        /// </summary>
        /// <param name="fileName">Nom du fichier.</param>
        /// <param name="checkExists">Vérifier l'existence du fichier ?</param>
        /// <returns>Résultat du traitement.</returns>
        protected BusinessResult<FileInfo> GetFileInfo(string fileName, bool checkExists)
        {
            // Relays to the base class lookup. Sources in this class are looked up with
            // checkExists true, and destinations with false, because destinations usually do not
            // exist yet.
            return this.GetFileSystemInfo(fileName, checkExists);
        }

        /// <summary>
        /// Récupérer les informations d'une liste de fichiers.
        /// </summary>
        /// <param name="fileNameList">Liste des noms de fichier.</param>
        /// <param name="checkExists">Vérifier l'existence du fichier ?</param>
        /// <returns>Informations concernant la liste de fichiers passée paramètre.</returns>
        protected BusinessResult<IEnumerable<FileInfo>> GetFileInfo(IEnumerable<string> fileNameList, bool checkExists)
        {
            // List form of the same base class lookup, relayed unchanged.
            return this.GetFileSystemInfo(fileNameList, checkExists);
        }

        /// <summary>
        /// Retourne un nouveau nom de fichier indexé.
        /// </summary>
        /// <param name="fileInfo">Informations du fichier.</param>
        /// <returns>Nouveau nom indexé du fichier.</returns>
        protected BusinessResult<FileInfo> GetNewIndexedFileName(FileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException("fileInfo");
            }

            var result = new BusinessResult<FileInfo>();
            // index 0 is the first candidate, which uses the CopiedName resource text without a
            // number. From 1 upward, the IndexedName resource adds the index.
            int index = 0;
            string extension = fileInfo.Extension;
            // fullName starts as the original path so that it always holds a value after the loop,
            // even when the base-name step fails and the loop is skipped.
            string fullName = fileInfo.FullName;
            string directoryName = fileInfo.DirectoryName;
            // The base name is taken without its extension, and the extension is re-appended
            // unchanged to every candidate.
            var getSafeFileNameResult = FileInfoService.GetSafeFileName(fileInfo);
            result.Merge(getSafeFileNameResult);

            if (getSafeFileNameResult.IsSuccess && getSafeFileNameResult.Value != null)
            {
                // The base name is first passed through the CopiedName resource, so any index is
                // applied to that copied form rather than to the raw name.
                string safeFileName = Lanlavik.FrameworkResources.Instance.GetString("IO.FileInfoHelper.CopiedName", getSafeFileNameResult.Value);
                // Candidates are tried in order until one does not exist on disk. For
                // C:\Docs\report.txt: index 0 gives the CopiedName form plus .txt; if that exists,
                // index 1 gives the IndexedName form with 1 plus .txt, then 2, and so on.
                do
                {
                    string indexPart = safeFileName;
                    if (index > 0)
                    {
                        indexPart = Lanlavik.FrameworkResources.Instance.GetString("IO.FileInfoHelper.IndexedName", safeFileName, index);
                    }

                    string fileName = indexPart + extension;
                    try
                    {
                        fullName = Path.Combine(directoryName, fileName);
                    }
                    catch (ArgumentNullException exception)
                    {
                        result.AddError(BusinessErrorKinds.IORef.ArgumentNullError, exception.Message);
                    }
                    catch (ArgumentException exception)
                    {
                        string message = string.Format(
                            CultureInfo.CurrentCulture,
                            "{0} {1} ({2} / {3})",
                            exception.Message,
                            Environment.NewLine,
                            directoryName,
                            fileName);
                        result.AddError(BusinessErrorKinds.IORef.ArgumentError, message);
                    }

                    // A bad path stops the search at once. Otherwise the loop would re-test the
                    // previous fullName while index kept rising.
                    if (!result.IsSuccess)
                    {
                        break;
                    }

                    // index is incremented after each candidate, so it ends one past the index of
                    // the chosen name. Only fullName is used afterwards.
                    index++;
                }
                while (File.Exists(fullName));
            }

            if (result.IsSuccess)
            {
                // The free path is wrapped without an existence check, since the loop ended only
                // because no file was found there.
                var checkExists = false;
                var getFileInfoResult = this.GetFileInfo(fullName, checkExists);
                result.Merge(getFileInfoResult);

                // Value is taken from the lookup even if that lookup added errors, so callers
                // should check IsSuccess first.
                result.Value = getFileInfoResult.Value;
            }

            return result;
        }

        /// <summary>
        /// Retourne un nom de fichier valable.
        /// </summary>
        /// <param name="fileInfo">Informations du fichier.</param>
        /// <returns>Nom du fichier sans extension.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Raison : Les exceptions spécifiques apportent toutes le même résultat lors du déplacement de fichier.")]

        private static BusinessResult<string> GetSafeFileName(FileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException("fileInfo");
            }

            var result = new BusinessResult<string>();

            try
            {
                // Path.GetFileNameWithoutExtension drops only the last extension. For example,
                // C:\Docs\archive.tar.gz gives archive.tar, which matches FileInfo.Extension
                // returning .gz in the indexed name search.
                result.Value = Path.GetFileNameWithoutExtension(fileInfo.FullName);
            }
            catch (ArgumentException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\")",
                    exception.Message,
                    Environment.NewLine,
                    fileInfo.FullName);
                // An invalid path becomes an ArgumentError whose message includes the full path.
                result.AddError(BusinessErrorKinds.IORef.ArgumentError, message);
            }

            return result;
        }

        /// <summary>
        /// Move by source name, with the same shape as Copy by name. The source must exist before
        /// the destination string is handled; the value is the FileInfo of the moved file.
        /// </summary>
        private BusinessResult<FileInfo> Move(string sourceFileName, string destFileName)
        {
            var moveResult = new BusinessResult<FileInfo>();

            var checkExists = true;
            var getFileInfoResult = this.GetFileInfo(sourceFileName, checkExists);
            moveResult.Merge(getFileInfoResult);

            if (getFileInfoResult.IsSuccess && getFileInfoResult.Value != null)
            {
                var moveFileInfoResult = this.Move(getFileInfoResult.Value, destFileName);
                moveResult.Merge(moveFileInfoResult);
                moveResult.Value = moveFileInfoResult.Value;
            }

            return moveResult;
        }

        private BusinessResult<FileInfo> Move(FileInfo sourceFileInfo, string destFileName)
        {
            var moveResult = new BusinessResult<FileInfo>();

            var checkExists = false;
            // The destination is looked up without an existence check, because a move normally
            // creates it.
            var getFileInfoResult = this.GetFileInfo(destFileName, checkExists);
            moveResult.Merge(getFileInfoResult);

            // As in Copy, Value is tested instead of IsSuccess so that a directory mismatch can
            // still reach the folder branch.
            if (getFileInfoResult.Value != null)
            {
                var destFileInfo = getFileInfoResult.Value;

                if (moveResult.HasViolations(BusinessErrorKinds.IORef.NotMatchFileName))
                {
                    // The directory mismatch is cleared, and the move is redirected into that
                    // folder if no other error remains.
                    moveResult.Clear(BusinessErrorKinds.IORef.NotMatchFileName);
                    if (moveResult.IsSuccess)
                    {
                        // For example, moving C:\In\a.txt to the existing folder C:\Out builds a
                        // DirectoryInfo for C:\Out, and the DirectoryInfo overload moves the file
                        // to C:\Out\a.txt.
                        string directoryName = destFileInfo.FullName;
                        var directoryCheckExists = false;
                        var getDirectoryInfoResult = DirectoryInfoHelper.GetDirectoryInfo(
                            directoryName,
                            directoryCheckExists);
                        moveResult.Merge(getDirectoryInfoResult);

                        if (getDirectoryInfoResult.IsSuccess && getDirectoryInfoResult.Value != null)
                        {
                            var moveFileInfoResult = this.Move(sourceFileInfo, getDirectoryInfoResult.Value);
                            moveResult.Merge(moveFileInfoResult);
                            moveResult.Value = moveFileInfoResult.Value;
                        }
                    }
                }
                else if (moveResult.IsSuccess)
                {
                    // A regular-file destination goes straight to the FileInfo overload, which
                    // handles an existing target by renaming.
                    var moveFileInfoResult = this.Move(sourceFileInfo, destFileInfo);
                    moveResult.Merge(moveFileInfoResult);
                    moveResult.Value = moveFileInfoResult.Value;
                }
            }

            return moveResult;
        }

        /// <summary>
        /// Déplacer un fichier vers un nouveau fichier.
        /// </summary>
        /// <param name="sourceFileInfo">Informations du fichier source.</param>
        /// <param name="destFileInfo">Informations du nouveau fichier.</param>
        /// <returns>Instance du fichier nouvellement déplacé.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Raison : Les exceptions spécifiques apportent toutes le même résultat lors du déplacement de fichier.")]

        private BusinessResult<FileInfo> Move(FileInfo sourceFileInfo, FileInfo destFileInfo)
        {
            if (sourceFileInfo == null)
            {
                throw new ArgumentNullException("sourceFileInfo");
            }

            if (destFileInfo == null)
            {
                throw new ArgumentNullException("destFileInfo");
            }

            var result = new BusinessResult<FileInfo>();

            try
            {
                // When the target exists, the virtual Rename picks a free path, by default through
                // the indexed name search. FileInfo.MoveTo(string) has no overwrite flag and would
                // throw IOException on an existing target.
                if (CheckExists(destFileInfo).IsSuccess)
                {
                    var renameResult = this.Rename(destFileInfo);
                    result.Merge(renameResult);
                    if (renameResult.IsSuccess && renameResult.Value != null)
                    {
                        destFileInfo = renameResult.Value;
                    }
                }

                // If renaming failed, its errors keep IsSuccess false and no move happens.
                if (result.IsSuccess && destFileInfo != null)
                {
                    string destFileName = destFileInfo.FullName;
                    sourceFileInfo.MoveTo(destFileName);
                    // The returned FileInfo is destFileInfo, the object built for the target path,
                    // not sourceFileInfo.
                    result.Value = destFileInfo;
                }
            }
            catch (ArgumentNullException exception)
            {
                // Handler order follows the same base-after-derived rule as in Copy. The other
                // handlers show both paths, as message, line break, ("source" => "destination").
                result.AddError(BusinessErrorKinds.IORef.ArgumentNullError, exception.Message);
            }
            catch (SecurityException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\" => \"{3}\")",
                    exception.Message,
                    Environment.NewLine,
                    sourceFileInfo.FullName,
                    destFileInfo.FullName);
                result.AddError(BusinessErrorKinds.IORef.SecurityError, message);
            }
            catch (ArgumentException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\" => \"{3}\")",
                    exception.Message,
                    Environment.NewLine,
                    sourceFileInfo.FullName,
                    destFileInfo.FullName);
                result.AddError(BusinessErrorKinds.IORef.ArgumentError, message);
            }
            catch (DirectoryNotFoundException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\" => \"{3}\")",
                    exception.Message,
                    Environment.NewLine,
                    sourceFileInfo.FullName,
                    destFileInfo.FullName);
                result.AddError(BusinessErrorKinds.IORef.MoveDirectoryNotFoundError, message);
            }
            catch (FileNotFoundException exception)
            {
                // MoveTo throws FileNotFoundException when the source no longer exists; here that
                // maps to NotExistsError. This handler has to come before its base, IOException.
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\" => \"{3}\")",
                    exception.Message,
                    Environment.NewLine,
                    sourceFileInfo.FullName,
                    destFileInfo.FullName);
                result.AddError(BusinessErrorKinds.IORef.NotExistsError, message);
            }
            catch (PathTooLongException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\" => \"{3}\")",
                    exception.Message,
                    Environment.NewLine,
                    sourceFileInfo.FullName,
                    destFileInfo.FullName);
                result.AddError(BusinessErrorKinds.IORef.PathTooLongError, message);
            }
            catch (IOException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\" => \"{3}\")",
                    exception.Message,
                    Environment.NewLine,
                    sourceFileInfo.FullName,
                    destFileInfo.FullName);
                // Any other IOException, such as a target created by another process after the
                // existence check, is reported as MoveIOError.
                result.AddError(BusinessErrorKinds.IORef.MoveIOError, message);
            }
            catch (UnauthorizedAccessException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\" => \"{3}\")",
                    exception.Message,
                    Environment.NewLine,
                    sourceFileInfo.FullName,
                    destFileInfo.FullName);
                result.AddError(BusinessErrorKinds.IORef.UnauthorizedAccessError, message);
            }
            catch (NotSupportedException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} (\"{2}\" => \"{3}\")",
                    exception.Message,
                    Environment.NewLine,
                    sourceFileInfo.FullName,
                    destFileInfo.FullName);
                result.AddError(BusinessErrorKinds.IORef.NotSupportedError, message);
            }

            return result;
        }

        /// <summary>
        /// Déplacer un fichier.
        /// </summary>
        /// <param name="sourceFileInfo">Informations du fichier source.</param>
        /// <param name="destDirectoryInfo">Informations du répertoir de destination.</param>
        /// <returns>Instance du fichier déplacé.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Raison : Les exceptions spécifiques apportent toutes le même résultat lors du déplacement de fichier.")]

        protected BusinessResult<FileInfo> Move(FileInfo sourceFileInfo, DirectoryInfo destDirectoryInfo)
        {
            if (sourceFileInfo == null)
            {
                throw new ArgumentNullException("sourceFileInfo");
            }

            if (destDirectoryInfo == null)
            {
                throw new ArgumentNullException("destDirectoryInfo");
            }

            var result = new BusinessResult<FileInfo>();
            // Both names are read before the try block so the ArgumentException handler can show
            // the directory and the file name separately.
            string directoryFullName = destDirectoryInfo.FullName;
            string sourceFileInfoName = sourceFileInfo.Name;

            try
            {
                string combinedPaths = Path.Combine(directoryFullName, sourceFileInfoName);
                // result is replaced by the nested call's result. For example, C:\In\a.txt and the
                // folder C:\Out give C:\Out\a.txt, which is then resolved by the string overload.
                result = this.Move(sourceFileInfo, combinedPaths);
            }
            catch (ArgumentNullException exception)
            {
                result.AddError(BusinessErrorKinds.IORef.ArgumentNullError, exception.Message);
            }
            catch (ArgumentException exception)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1} ({2} / {3})",
                    exception.Message,
                    Environment.NewLine,
                    directoryFullName,
                    sourceFileInfoName);
                result.AddError(BusinessErrorKinds.IORef.ArgumentError, message);
            }

            return result;
        }

        /// <summary>
        /// Batch move into one directory. The destination must first pass the directory helper's
        /// CheckMatchType, then files are moved one at a time in list order.
        /// </summary>
        private BusinessResult<IEnumerable<FileInfo>> Move(IEnumerable<string> sourceFileNameList, string destDirectoryName)
        {
            var moveResult = new BusinessResult<IEnumerable<FileInfo>>();

            var checkMatchTypeResult =
                InternalFileSystemInfoHelper<DirectoryInfo, IDirectoryInfoService, DirectoryInfoService>
                    .CheckMatchType(destDirectoryName);
            moveResult.Merge(checkMatchTypeResult);

            var movedFileList = new List<FileInfo>();
            if (moveResult.IsSuccess)
            {
                foreach (var sourceFileName in sourceFileNameList)
                {
                    var moveFileResult = this.Move(sourceFileName, destDirectoryName);
                    moveResult.Merge(moveFileResult);

                    // The first failure stops the batch. Later names are not processed, and files
                    // already moved stay where they are, with no rollback.
                    if (!moveFileResult.IsSuccess || moveFileResult.Value == null)
                    {
                        break;
                    }

                    movedFileList.Add(moveFileResult.Value);
                }
            }

            // Value is set only when no error was merged. After a failure, callers get the errors
            // without a list, even though some files may already have moved.
            if (moveResult.IsSuccess && movedFileList != null)
            {
                moveResult.Value = movedFileList;
            }

            return moveResult;
        }

        /// <summary>
        /// Retourner un nouveau nom de fichier.
        /// </summary>
        /// <param name="fileInfo">Informations du fichier.</param>
        /// <returns>Nouveau nom de fichier.</returns>
        protected virtual BusinessResult<FileInfo> GetNewFileName(FileInfo fileInfo)
        {
            // Hook used by Copy when the target file exists. The default is the indexed name
            // search; an override can supply a different naming rule.
            return this.GetNewIndexedFileName(fileInfo);
        }

        /// <summary>
        /// Renommer un fichier.
        /// </summary>
        /// <param name="fileInfo">Informations du nouveau fichier.</param>
        /// <returns>Nouvelles informations du fichier renommé.</returns>
        protected virtual BusinessResult<FileInfo> Rename(FileInfo fileInfo)
        {
            // Hook used by Move when the target file exists. It changes nothing on disk; it only
            // returns a FileInfo for a free path, which the move then uses.
            return this.GetNewIndexedFileName(fileInfo);
        }

        #endregion

        #region Relais sur “Template method”

        /// <summary>
        /// Explicit interface members make these operations reachable only through an
        /// IFileInfoService reference. Each one relays to the matching overload above without
        /// adding checks.
        /// </summary>
        BusinessResult<IDictionary<FileInfo, FileInfo>> IFileInfoService.Copy(string sourceFileName, string destFileName)
        {
            return this.Copy(sourceFileName, destFileName);
        }

        BusinessResult<IDictionary<FileInfo, FileInfo>> IFileInfoService.Copy(FileInfo sourceFileInfo, string destFileName)
        {
            return this.Copy(sourceFileInfo, destFileName);
        }

        BusinessResult<IDictionary<FileInfo, FileInfo>> IFileInfoService.Copy(FileInfo sourceFileInfo, FileInfo destFileInfo)
        {
            return this.Copy(sourceFileInfo, destFileInfo);
        }

        BusinessResult<IDictionary<FileInfo, FileInfo>> IFileInfoService.Copy(FileInfo sourceFileInfo, DirectoryInfo destDirectoryInfo)
        {
            return this.Copy(sourceFileInfo, destDirectoryInfo);
        }

        BusinessResult<IDictionary<FileInfo, FileInfo>> IFileInfoService.Copy(IEnumerable<string> sourceFileNameList, string destDirectoryName)
        {
            return this.Copy(sourceFileNameList, destDirectoryName);
        }

        BusinessResult<FileInfo> IFileInfoService.GetFileInfo(string fileName, bool checkExists)
        {
            return this.GetFileInfo(fileName, checkExists);
        }

        BusinessResult<IEnumerable<FileInfo>> IFileInfoService.GetFileInfo(IEnumerable<string> fileNameList, bool checkExists)
        {
            return this.GetFileInfo(fileNameList, checkExists);
        }

        BusinessResult<FileInfo> IFileInfoService.GetNewFileName(FileInfo fileInfo)
        {
            return this.GetNewFileName(fileInfo);
        }

        BusinessResult<FileInfo> IFileInfoService.GetNewIndexedFileName(FileInfo fileInfo)
        {
            return this.GetNewIndexedFileName(fileInfo);
        }

        /// <summary>
        /// GetSafeFileName is static, so it is called through the type name rather than through
        /// this.
        /// </summary>
        BusinessResult<string> IFileInfoService.GetSafeFileName(FileInfo fileInfo)
        {
            return FileInfoService.GetSafeFileName(fileInfo);
        }

        BusinessResult<FileInfo> IFileInfoService.Move(string sourceFileName, string destFileName)
        {
            return this.Move(sourceFileName, destFileName);
        }

        BusinessResult<FileInfo> IFileInfoService.Move(FileInfo sourceFileInfo, string destFileName)
        {
            return this.Move(sourceFileInfo, destFileName);
        }

        BusinessResult<FileInfo> IFileInfoService.Move(FileInfo sourceFileInfo, FileInfo destFileInfo)
        {
            return this.Move(sourceFileInfo, destFileInfo);
        }

        BusinessResult<FileInfo> IFileInfoService.Move(FileInfo sourceFileInfo, DirectoryInfo destDirectoryInfo)
        {
            return this.Move(sourceFileInfo, destDirectoryInfo);
        }

        BusinessResult<IEnumerable<FileInfo>> IFileInfoService.Move(IEnumerable<string> sourceFileNameList, string destDirectoryName)
        {
            return this.Move(sourceFileNameList, destDirectoryName);
        }
        #endregion
    }
}
