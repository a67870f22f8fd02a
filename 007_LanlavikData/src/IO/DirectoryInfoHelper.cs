/*
 * Exposes directory operations as static methods that forward to the _service instance provided by
 * the generic base, which is parameterized with DirectoryInfoService. As a result, most I/O
 * failures come back as errors inside a BusinessResult instead of as exceptions.
 */
using System;
using System.IO;
using System.Security;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data.IO
{
    public class DirectoryInfoHelper : InternalFileSystemInfoHelper<DirectoryInfo, IDirectoryInfoService, DirectoryInfoService>
    {
        /// <summary>
        /// The private constructor means the class is used only through its static members.
        /// </summary>
        private DirectoryInfoHelper()
        {
        }

        public static BusinessResult<DirectoryInfo> CreateDirectory(string path)
        {
            return _service.CreateDirectory(path);
        }

        public static BusinessResult<DirectoryInfo> CreateSubDirectory(DirectoryInfo directoryInfo, string relativePath)
        {
            return _service.CreateSubDirectory(directoryInfo, relativePath);
        }

        public static BusinessResult Delete(DirectoryInfo directoryInfo, bool recursive)
        {
            return _service.Delete(directoryInfo, recursive);
        }

        /// <summary>
        /// The string overload passes the DirectoryInfo overload of Delete, together with the path,
        /// to the base Execute helper.
        /// </summary>
        public static BusinessResult Delete(string path, bool recursive)
        {
            return Execute(Delete, recursive, path, false);
        }

        public static BusinessResult<DirectoryInfo> GetDirectoryInfo(string path, bool checkExists = false)
        {
            return _service.GetDirectoryInfo(path, checkExists);
        }

        public static BusinessResult<DirectoryInfo> GetDirectoryInfo(Environment.SpecialFolder folder)
        {
            return _service.GetDirectoryInfo(folder);
        }
    }
}
