/*
 * Implements directory operations over System.IO and routes each file-system call through the base
 * Execute wrapper, so that exceptions from Directory or DirectoryInfo become typed errors on a
 * BusinessResult. The explicit IDirectoryInfoService members are the public entry points, and they
 * forward to the private and protected methods. Lookup by path goes through the base
 * GetFileSystemInfo, which relies on CreateInstance and CheckMatchType defined here. Subdirectory
 * creation first requires the parent to exist. Special-folder lookup resolves the folder path
 * before building the DirectoryInfo.
 */
using System;
using System.IO;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data.IO
{
    /// <summary>
    /// Service standard de DirectoryInfo
    /// </summary>
    public class DirectoryInfoService : InternalFileSystemInfoService<DirectoryInfo>, IDirectoryInfoService
    {
        public DirectoryInfoService()
        {
        }

        /// <summary>
        /// The base GetFileSystemInfo calls this on every path lookup. A null instance throws
        /// ArgumentNullException, and GetFileSystemInfo catches it and reports it as an
        /// ArgumentNullError.
        /// </summary>
        protected override BusinessResult CheckMatchType(DirectoryInfo fileSystemInfo)
        {
            if (fileSystemInfo == null)
            {
                throw new ArgumentNullException("fileSystemInfo");
            }

            var result = new BusinessResult();
            // The value -1 has every bit set, so HasFlag(Directory) alone would pass. Testing for
            // -1 explicitly makes unreadable attributes fail as "not a directory".
            if (fileSystemInfo.Attributes == (FileAttributes)(-1) || !fileSystemInfo.Attributes.HasFlag(FileAttributes.Directory))
            {
                result.AddError(BusinessErrorKinds.IORef.NotADirectoryError, ResourceTypes.Framework, "IO.FileInfoHelper.NotADirectoryError", fileSystemInfo.FullName);
            }

            return result;
        }

        protected override DirectoryInfo CreateInstance(string path)
        {
            return new DirectoryInfo(path);
        }

        private static BusinessResult<DirectoryInfo> CreateDirectory(string path)
        {
            // A null path throws from Execute's argument check instead of becoming an error in the
            // result.
            return Execute(() => Directory.CreateDirectory(path), path);
        }

        protected static BusinessResult<DirectoryInfo> CreateSubdirectory(DirectoryInfo directoryInfo, string relativePath)
        {
            if (directoryInfo == null)
            {
                throw new ArgumentNullException("directoryInfo");
            }

            var result = new BusinessResult<DirectoryInfo>();
            // The parent must exist. If it does not, the NotExistsError is returned and no
            // creation is attempted.
            var partialResult = CheckExists(directoryInfo);
            result.Merge(partialResult);

            if (result.IsSuccess)
            {
                // The combined path only labels error messages; the creation itself uses
                // relativePath relative to directoryInfo.
                var pathTarget = Path.Combine(directoryInfo.FullName, relativePath);
                var newPartialResult = Execute(() => directoryInfo.CreateSubdirectory(relativePath), pathTarget);
                result.Merge(newPartialResult);
                result.Value = newPartialResult.Value;
            }

            return result;
        }

        private static BusinessResult Delete(DirectoryInfo directoryInfo, bool recursive)
        {
            return Execute(() => { directoryInfo.Delete(recursive); return true; }, directoryInfo.FullName);
        }

        protected BusinessResult<DirectoryInfo> GetDirectoryInfo(string path, bool checkExists)
        {
            return GetFileSystemInfo(path, checkExists);
        }

        protected BusinessResult<DirectoryInfo> GetDirectoryInfo(Environment.SpecialFolder folder)
        {
            var result = new BusinessResult<DirectoryInfo>();
            // An enum argument is never null, so Execute's argument check always passes. An empty
            // folder path makes the DirectoryInfo constructor throw ArgumentException, which
            // GetFileSystemInfo reports as an ArgumentError.
            var partialResult = Execute(() => Environment.GetFolderPath(folder), folder);

            result.Merge(partialResult);
            if (partialResult.IsSuccess)
            {
                var path = partialResult.Value;
                // The resolved special folder does not have to exist on disk.
                const bool checkExists = false;
                var newPartialResult = GetDirectoryInfo(path, checkExists);
                result.Merge(newPartialResult);
                result.Value = newPartialResult.Value;
            }

            return result;
        }

        BusinessResult<DirectoryInfo> IDirectoryInfoService.CreateDirectory(string path)
        {
            return CreateDirectory(path);
        }

        BusinessResult<DirectoryInfo> IDirectoryInfoService.CreateSubDirectory(DirectoryInfo directoryInfo, string path)
        {
            return CreateSubdirectory(directoryInfo, path);
        }

        BusinessResult IDirectoryInfoService.Delete(DirectoryInfo directoryInfo, bool recursive)
        {
            return Delete(directoryInfo, recursive);
        }

        BusinessResult<DirectoryInfo> IDirectoryInfoService.GetDirectoryInfo(string path, bool checkExists)
        {
            return GetDirectoryInfo(path, checkExists);
        }

        BusinessResult<DirectoryInfo> IDirectoryInfoService.GetDirectoryInfo(Environment.SpecialFolder folder)
        {
            return GetDirectoryInfo(folder);
        }
    }
}
