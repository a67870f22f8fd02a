/*
 * Provides shared machinery for services working on a FileSystemInfo subtype. Execute runs an I/O
 * call and converts a fixed set of exceptions into typed errors on a BusinessResult.
 * GetFileSystemInfo builds an instance through the abstract CreateInstance, validates it with the
 * abstract CheckMatchType and can also check that it exists. The list overloads call the
 * single-item versions and merge every partial result, so one failure does not stop the others.
 * The explicit IFileSystemInfoService members forward to the protected methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data.IO
{
    /// <summary>
    /// Service standard de manipulation des DirectoryInfo/FileSystemInfo
    /// </summary>
    public abstract class InternalFileSystemInfoService<TFileSystemInfo> : IFileSystemInfoService<TFileSystemInfo>
        where TFileSystemInfo : FileSystemInfo
    {
        protected InternalFileSystemInfoService()
        {
        }

        /// <summary>
        /// GetFileSystemInfo runs this on each new instance; a derived class adds an error when the
        /// entry is not of the expected kind.
        /// </summary>
        protected abstract BusinessResult CheckMatchType(TFileSystemInfo fileSystemInfo);

        /// <summary>
        /// GetFileSystemInfo catches and maps any exception that the concrete type's constructor
        /// throws here.
        /// </summary>
        protected abstract TFileSystemInfo CreateInstance(string path);

        /// <summary>
        /// Runs action and stores its return value. The argument is used only as a parameter of the
        /// error messages, yet a null action or null argument throws before anything runs.
        /// Exceptions other than the caught ones propagate to the caller.
        /// </summary>
        protected static BusinessResult<TResult> Execute<TResult, TArgument>(Func<TResult> action, TArgument argument)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            if (argument == null)
            {
                throw new ArgumentNullException("argument");
            }

            var result = new BusinessResult<TResult>();
            try
            {
                // The catch order matters because each derived exception is caught before its
                // base. ArgumentNullException precedes ArgumentException,
                // DirectoryNotFoundException and PathTooLongException precede IOException, and
                // PlatformNotSupportedException precedes NotSupportedException. Putting a base
                // catch first would not compile.
                result.Value = action();
            }
            catch (ArgumentNullException ane)
            {
                // This is the only error that omits the argument; it uses the message-only
                // resource key.
                result.AddError(BusinessErrorKinds.IORef.ArgumentNullError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionError", ane.Message);
            }
            catch (SecurityException se)
            {
                result.AddError(BusinessErrorKinds.IORef.SecurityError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", se.Message, argument);
            }
            catch (ArgumentException ae)
            {
                result.AddError(BusinessErrorKinds.IORef.ArgumentError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", ae.Message, argument);
            }
            catch (DirectoryNotFoundException dpe)
            {
                result.AddError(BusinessErrorKinds.IORef.CreateDirectoryNotFoundError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", dpe.Message, argument);
            }
            catch (UnauthorizedAccessException uae)
            {
                result.AddError(BusinessErrorKinds.IORef.UnauthorizedAccessError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", uae.Message, argument);
            }
            catch (PathTooLongException ptle)
            {
                result.AddError(BusinessErrorKinds.IORef.PathTooLongError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", ptle.Message, argument);
            }
            catch (IOException ioe)
            {
                result.AddError(BusinessErrorKinds.IORef.CreateIOError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", ioe.Message, argument);
            }
            catch (PlatformNotSupportedException pnse)
            {
                result.AddError(BusinessErrorKinds.IORef.PlatformNotSupportedError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", pnse.Message, argument);
            }
            catch (NotSupportedException nse)
            {
                result.AddError(BusinessErrorKinds.IORef.NotSupportedError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", nse.Message, argument);
            }

            return result;
        }

        /// <summary>
        /// Compares only the FullName text, ordinally and ignoring case, so C:\Data and c:\DATA
        /// count as equal; nothing on disk is consulted.
        /// </summary>
        protected static BusinessResult CheckEquals(TFileSystemInfo fileSystemInfoA, TFileSystemInfo fileSystemInfoB)
        {
            if (fileSystemInfoA == null)
            {
                throw new ArgumentNullException("fileSystemInfoA");
            }

            if (fileSystemInfoB == null)
            {
                throw new ArgumentNullException("fileSystemInfoB");
            }

            var result = new BusinessResult();
            if (string.Compare(fileSystemInfoA.FullName, fileSystemInfoB.FullName, StringComparison.OrdinalIgnoreCase)!= 0)
            {
                result.AddError(BusinessErrorKinds.IORef.NotEqualsError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.NotEqualsError", fileSystemInfoA.FullName, fileSystemInfoB.FullName);
            }

            return result;
        }

        protected static BusinessResult CheckExists(TFileSystemInfo fileSystemInfo)
        {
            if (fileSystemInfo == null)
            {
                throw new ArgumentNullException("fileSystemInfo");
            }

            var result = new BusinessResult();
            // Exists can reflect state the instance cached earlier, since FileSystemInfo keeps it
            // until Refresh is called.
            if (!fileSystemInfo.Exists)
            {
                result.AddError(BusinessErrorKinds.IORef.NotExistsError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.NotExistsError", fileSystemInfo.FullName);
            }

            return result;
        }

        protected static BusinessResult Delete(TFileSystemInfo fileSystemInfo)
        {
            // FullName is read before Execute runs, so a null fileSystemInfo throws
            // NullReferenceException outside the error mapping. The lambda returns true only
            // because Execute needs a Func.
            return Execute(() => { fileSystemInfo.Delete(); return true; }, fileSystemInfo.FullName);
        }

        protected static BusinessResult Delete(IEnumerable<TFileSystemInfo> fileSystemInfoList)
        {
            if (fileSystemInfoList == null)
            {
                throw new ArgumentNullException("fileSystemInfoList");
            }

            var result = new BusinessResult();
            // Every item is attempted even after an earlier failure, and all errors accumulate. An
            // empty sequence returns the new result with nothing merged into it.
            foreach (var fileSystemInfo in fileSystemInfoList)
            {
                var partialResult = Delete(fileSystemInfo);
                result.Merge(partialResult);
            }
            return result;
        }

        /// <summary>
        /// Catches only exceptions raised while building and checking the instance; unlike Execute,
        /// it has no IOException branch.
        /// </summary>
        protected BusinessResult<TFileSystemInfo> GetFileSystemInfo(string path, bool checkExists)
        {
            var result = new BusinessResult<TFileSystemInfo>();
            try
            {
                var fileSystemInfo = CreateInstance(path);
                // Value is set before the type check, so a path of the wrong kind still returns
                // the instance together with the error CheckMatchType added.
                result.Value = fileSystemInfo;

                var partialResult = CheckMatchType(fileSystemInfo);
                result.Merge(partialResult);

                // Existence is checked only when requested and only after the type check passed,
                // so at most one of the two errors is added.
                if (checkExists && result.IsSuccess && result.Value != null)
                {
                    partialResult = CheckExists(fileSystemInfo);
                    result.Merge(partialResult);
                }
            }
            catch (ArgumentNullException ane)
            {
                result.AddError(BusinessErrorKinds.IORef.ArgumentNullError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionError", ane.Message);
            }
            catch (SecurityException se)
            {
                result.AddError(BusinessErrorKinds.IORef.SecurityError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", se.Message, path);
            }
            catch (ArgumentException ae)
            {
                result.AddError(BusinessErrorKinds.IORef.ArgumentError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", ae.Message, path);
            }
            catch (UnauthorizedAccessException uae)
            {
                result.AddError(BusinessErrorKinds.IORef.UnauthorizedAccessError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", uae.Message, path);
            }
            catch (PathTooLongException ptle)
            {
                result.AddError(BusinessErrorKinds.IORef.PathTooLongError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", ptle.Message, path);
            }
            catch (NotSupportedException nse)
            {
                result.AddError(BusinessErrorKinds.IORef.NotSupportedError, ResourceTypes.Framework, "IO.FileSystemInfoHelper.ExceptionErrorWithArgument", nse.Message, path);
            }
            return result;
        }

        protected BusinessResult<IEnumerable<TFileSystemInfo>> GetFileSystemInfo(IEnumerable<string> pathList, bool checkExists)
        {
            if (pathList == null)
            {
                throw new ArgumentNullException("pathList");
            }

            var result = new BusinessResult<IEnumerable<TFileSystemInfo>>();
            var fileSystemInfoList = new List<TFileSystemInfo>();
            foreach (var path in pathList)
            {
                // Each path is looked up on its own. A failed path has its errors merged and is
                // dropped from the list, so three paths where the second fails give a list of two
                // plus that path's errors.
                var partialResult = GetFileSystemInfo(path, checkExists);
                result.Merge(partialResult);

                if (partialResult.IsSuccess && partialResult.Value != null)
                {
                    var fileSystemInfo = partialResult.Value;
                    fileSystemInfoList.Add(fileSystemInfo);
                }
            }

            // Value is always set, even when errors were merged; an empty input yields an empty
            // list.
            result.Value = fileSystemInfoList;
            return result;
        }

        /// <summary>
        /// These explicit interface implementations are reachable only through an
        /// IFileSystemInfoService reference and forward to the protected members.
        /// </summary>
        BusinessResult IFileSystemInfoService<TFileSystemInfo>.CheckEquals(TFileSystemInfo fileSystemInfoA, TFileSystemInfo fileSystemInfoB)
        {
            return CheckEquals(fileSystemInfoA, fileSystemInfoB);
        }

        BusinessResult IFileSystemInfoService<TFileSystemInfo>.CheckExists(TFileSystemInfo fileSystemInfo)
        {
            return CheckExists(fileSystemInfo);
        }

        BusinessResult IFileSystemInfoService<TFileSystemInfo>.CheckMatchType(TFileSystemInfo fileSystemInfo)
        {
            return CheckMatchType(fileSystemInfo);
        }

        BusinessResult IFileSystemInfoService<TFileSystemInfo>.Delete(TFileSystemInfo fileSystemInfo)
        {
            return Delete(fileSystemInfo);
        }

        BusinessResult IFileSystemInfoService<TFileSystemInfo>.Delete(IEnumerable<TFileSystemInfo> fileSystemInfoList)
        {
            return Delete(fileSystemInfoList);
        }

        BusinessResult<TFileSystemInfo> IFileSystemInfoService<TFileSystemInfo>.GetFileSystemInfo(string path, bool checkExists)
        {
            return GetFileSystemInfo(path, checkExists);
        }

        BusinessResult<IEnumerable<TFileSystemInfo>> IFileSystemInfoService<TFileSystemInfo>.GetFileSystemInfo(IEnumerable<string> pathList, bool checkExists)
        {
            return GetFileSystemInfo(pathList, checkExists);
        }
    }
}
