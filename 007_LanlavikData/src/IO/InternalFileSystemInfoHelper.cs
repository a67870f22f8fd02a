using System;
using System.Collections.Generic;
using System.IO;

namespace Lanlavik.Data.IO
{
    /// <summary>
    /// Provides helper methods to handle FileSystemInfo objects without making difference between file and directory.
    /// </summary>
    /// <typeparam name="TFileSystemInfo">The type of FileSystemInfo that is used in this helper.</typeparam>
    /// <typeparam name="TService">The type of the service that handle the methods for the actions.</typeparam>
    /// <typeparam name="TDefaultClass">The type of the default service if none is registered.</typeparam>
    public class InternalFileSystemInfoHelper<TFileSystemInfo, TService, TDefaultClass> where TFileSystemInfo : FileSystemInfo
                                                            where TService : IFileSystemInfoService<TFileSystemInfo>
                                                            where TDefaultClass : class, TService, new()
    {
        /// <summary>
        /// Service that process the action.
        /// </summary>
        protected static TService _service;

        /// <summary>
        /// Static fields are kept per closed generic type, so each combination of type arguments
        /// has its own _service and runs this constructor once.
        /// </summary>
        static InternalFileSystemInfoHelper()
        {
            // Installs TDefaultClass before any static member runs, so _service is set even if
            // RegisterService is never called.
            RegisterDefaultService();
        }

        /// <summary>
        /// Default constructor. 
        /// </summary>
        protected InternalFileSystemInfoHelper()
        {
        }

        /// <summary>
        /// Performs the action.
        /// </summary>
        /// <typeparam name="T">Type of argument for the action.</typeparam>
        /// <param name="action">Action to perform. This parameter cannot be null.</param>
        /// <param name="argument">Argument to pass to the action.</param>
        /// <param name="path">Path on which the action should be performed. This parameter cannot be null.</param>
        /// <param name="checkExists">If true, check that path refers to a file or directory that already exist.</param>
        /// <returns>The result of the action.</returns>
        protected static BusinessResult Execute<T>(Func<TFileSystemInfo, T, BusinessResult> action, T argument, string path, bool checkExists = false)
        {
            // A null action throws instead of being reported in the returned BusinessResult.
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Basic BusinessResult.
            BusinessResult result = new BusinessResult();

            // Try to get the corresponding filesystem info.
            BusinessResult<TFileSystemInfo> fileSystemInfoResult = GetFileSystemInfo(path, checkExists);

            // Merge in case of error.
            result.Merge(fileSystemInfoResult);

            // Check the result.
            if (fileSystemInfoResult.IsSuccess && fileSystemInfoResult.Value != null)
            {
                // Perform action.
                TFileSystemInfo equivalentTo = fileSystemInfoResult.Value;
                // Runs only when the lookup succeeded with a non-null info; otherwise the result
                // carries only the lookup's messages.
                BusinessResult executionResult = action(equivalentTo, argument);

                // Merge the result.
                result.Merge(executionResult);
            }

            // Holds the lookup messages followed by the action messages.
            return result;
        }

        /// <summary>
        /// Performs the action.
        /// </summary>
        /// <param name="action">Action to perform. This parameter cannot be null.</param>
        /// <param name="path">Path on which the action should be performed. This parameter cannot be null.</param>
        /// <param name="checkExists">If true, check that path refers to a file or directory that already exist.</param>
        /// <returns>The result of the action.</returns>
        protected static BusinessResult Execute(Func<TFileSystemInfo, BusinessResult> action, string path, bool checkExists = false)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Basic BusinessResult.
            BusinessResult result = new BusinessResult();

            // With checkExists false, whether a missing path fails here depends on the service.
            BusinessResult<TFileSystemInfo> fileSystemInfoResult = GetFileSystemInfo(path, checkExists);

            // Merge in case of error.
            result.Merge(fileSystemInfoResult);

            // Check the result.
            if (fileSystemInfoResult.IsSuccess && fileSystemInfoResult.Value != null)
            {
                // Perform action.
                TFileSystemInfo equivalentTo = fileSystemInfoResult.Value;
                BusinessResult executionResult = action(equivalentTo);

                // Merge the result.
                result.Merge(executionResult);
            }

            return result;
        }

        /// <summary>
        /// Performs the action.
        /// </summary>
        /// <param name="action">Action to perform. This parameter cannot be null.</param>
        /// <param name="pathA">Path A on which the action should be performed. This parameter cannot be null.</param>
        /// <param name="pathB">Path B on which the action should be performed. This parameter cannot be null.</param>
        /// <param name="checkExists">If true, check that path A and path B refers both to a file or a directory that already exist.</param>
        /// <returns>The result of the action.</returns>
        protected static BusinessResult Execute(Func<TFileSystemInfo, TFileSystemInfo, BusinessResult> action, string pathA, string pathB, bool checkExists = false)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Basic BusinessResult.
            BusinessResult result = new BusinessResult();

            // Prepare variables.
            TFileSystemInfo valueA = default(TFileSystemInfo);
            // Both stay null when a lookup is skipped, but the action is then skipped as well.
            TFileSystemInfo valueB = default(TFileSystemInfo);

            if (result.IsSuccess)
            {
                // Path A is resolved first. Path B is resolved only if this leaves the result
                // successful.
                BusinessResult<TFileSystemInfo> fileSystemInfoAResult = GetFileSystemInfo(pathA, checkExists);

                // Merge in case of error.
                result.Merge(fileSystemInfoAResult);

                valueA = fileSystemInfoAResult.Value;
            }

            if (result.IsSuccess)
            {
                BusinessResult<TFileSystemInfo> fileSystemInfoBResult = GetFileSystemInfo(pathB, checkExists);

                // Merge in case of error.
                result.Merge(fileSystemInfoBResult);

                // Unlike the single-path overloads, a successful lookup with a null Value is still
                // passed to the action. CheckEquals throws ArgumentNullException on null.
                valueB = fileSystemInfoBResult.Value;
            }            

            // Check the result.
            if (result.IsSuccess)
            {
                // Perform action.
                BusinessResult executionResult = action(valueA, valueB);

                // Merge the result.
                result.Merge(executionResult);
            }

            return result;
        }

        /// <summary>
        /// Performs the action.
        /// </summary>
        /// <param name="action">Action to perform. This parameter cannot be null.</param>
        /// <param name="pathList">Paths on which the action should be performed. This parameter cannot be null.</param>
        /// <param name="checkExists">If true, check that paths refers to files or directories that already exist and are of the same kind than the FileSystemInfo.</param>
        /// <returns>The result of the action.</returns>
        protected static BusinessResult Execute(Func<IEnumerable<TFileSystemInfo>, BusinessResult> action, IEnumerable<string> pathList, bool checkExists = false)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Unlike the single-path overloads, the path argument is checked here and throws when
            // null.
            if (pathList == null)
            {
                throw new ArgumentNullException("pathList");
            }

            // Basic BusinessResult.
            BusinessResult result = new BusinessResult();

            // All paths are resolved in one service call, so the action gets the whole set or is
            // not run.
            BusinessResult<IEnumerable<TFileSystemInfo>> fileSystemInfoResult = GetFileSystemInfo(pathList, checkExists);

            // Merge in case of error.
            result.Merge(fileSystemInfoResult);

            // Check the result.
            if (fileSystemInfoResult.IsSuccess && fileSystemInfoResult.Value != null)
            {
                // Perform action.
                IEnumerable<TFileSystemInfo> fileSystemInfoEnumerable = fileSystemInfoResult.Value;
                BusinessResult executionResult = action(fileSystemInfoEnumerable);

                // Merge the result.
                result.Merge(executionResult);
            }

            return result;
        }

        /// <summary>
        /// Registers default service.
        /// </summary>
        public static void RegisterDefaultService()
        {
            // Can be called again to undo a RegisterService call.
            RegisterService<TDefaultClass>();
        }

        /// <summary>
        /// Registers service that will handle the actions.
        /// </summary>
        /// <typeparam name="TClass">Type of the service.</typeparam>
        public static void RegisterService<TClass>() where TClass : class, TService, new()
        {
            // Each call creates a new instance and replaces the previous one for every later call
            // on this closed type.
            _service = new TClass();
        }

        /// <summary>
        /// Compares <paramref name="fileSystemInfoA"/> with <paramref name="fileSystemInfoB"/>.
        /// </summary>
        /// <param name="fileSystemInfoA">First file system info to compare.</param>
        /// <param name="fileSystemInfoB">Second file system info to compare.</param>
        /// <returns>The result of the comparison.</returns>
        public static BusinessResult CheckEquals(TFileSystemInfo fileSystemInfoA, TFileSystemInfo fileSystemInfoB)
        {
            // Null arguments throw instead of reaching the service.
            if (fileSystemInfoA == null)
            {
                throw new ArgumentNullException("fileSystemInfoA");
            }

            if (fileSystemInfoB == null)
            {
                throw new ArgumentNullException("fileSystemInfoB");
            }

            return _service.CheckEquals(fileSystemInfoA, fileSystemInfoB);
        }

        /// <summary>
        /// Compares <paramref name="pathA"/> with <paramref name="pathB"/>.
        /// </summary>
        /// <param name="pathA">First file system info to compare.</param>
        /// <param name="pathB">Second file system info to compare.</param>
        /// <returns>The result of the comparison.</returns>
        public static BusinessResult CheckEquals(string pathA, string pathB)
        {
            // Binds to the TFileSystemInfo overload. checkExists stays false, so both paths may
            // point to missing items.
            return Execute(CheckEquals, pathA, pathB);
        }

        /// <summary>
        /// Checks that the file system info exists.
        /// </summary>
        /// <param name="fileSystemInfo">File system info to check.</param>
        /// <returns>The result of the check.</returns>
        public static BusinessResult CheckExists(TFileSystemInfo fileSystemInfo)
        {
            // The argument reaches the service without a null check.
            return _service.CheckExists(fileSystemInfo);
        }

        /// <summary>
        /// Checks that the file system info at the specified path exists.
        /// </summary>
        /// <param name="path">Path to the file system info to check.</param>
        /// <returns>The result of the check.</returns>
        public static BusinessResult CheckExists(string path)
        {
            // Lookup runs with checkExists false, leaving the existence test to the service's
            // CheckExists.
            return Execute(CheckExists, path);
        }

        /// <summary>
        /// Checks that type of the file system info passed in argument matches with the type of the class.
        /// </summary>
        /// <param name="fileSystemInfo">File system info to check.</param>
        /// <returns>The result of the check.</returns>
        internal static BusinessResult CheckMatchType(TFileSystemInfo fileSystemInfo)
        {
            return _service.CheckMatchType(fileSystemInfo);
        }

        /// <summary>
        /// Checks that the file system info at the specified path is of the same type than the class.
        /// </summary>
        /// <param name="path">Path to the file system info to check.</param>
        /// <returns>The result of the check.</returns>
        internal static BusinessResult CheckMatchType(string path)
        {
            return Execute(CheckMatchType, path);
        }

        /// <summary>
        /// Deletes the file referred by the <paramref name="fileSystemInfo"/>.
        /// </summary>
        /// <param name="fileSystemInfo">Reference to the file that should be deleted.</param>
        /// <returns>The result of the check.</returns>
        public static BusinessResult Delete(TFileSystemInfo fileSystemInfo)
        {
            return _service.Delete(fileSystemInfo);
        }

        /// <summary>
        /// Deletes a list of files referred by the <paramref name="fileSystemInfoList"/>.
        /// </summary>
        /// <param name="fileSystemInfoList">List of reference to the files that should be deleted.</param>
        /// <returns>The result of the check.</returns>
        protected static BusinessResult Delete(IEnumerable<TFileSystemInfo> fileSystemInfoList)
        {
            return _service.Delete(fileSystemInfoList);
        }

        /// <summary>
        /// Deletes the file or the directory at the specified <paramref name="path"/>.
        /// </summary>
        /// <param name="path">Path at which the file or the directory must be deleted.</param>
        /// <returns>The result of the action.</returns>
        public static BusinessResult Delete(string path)
        {
            // Binds to the single TFileSystemInfo overload of Delete.
            return Execute(Delete, path);
        }

        /// <summary>
        /// Deletes a list of file or directory at the specified <paramref name="pathList"/>.
        /// </summary>
        /// <param name="pathList">Paths at which the files or the directories must be deleted.</param>
        /// <returns>The result of the action.</returns>
        public static BusinessResult Delete(IEnumerable<string> pathList)
        {
            // Binds to the protected list overload, so the service deletes the resolved set in one
            // call.
            return Execute(Delete, pathList);
        }

        /// <summary>
        /// Gets the <typeparamref name="TFileSystemInfo"/> corresponding to the <paramref name="path"/>.
        /// </summary>
        /// <param name="path">Path to a file or directory (or both). If this is a relative path, then it is relative to the current working directory.</param>
        /// <param name="checkExists">If true, check that file or directory at the specified path already exists.</param>
        /// <returns>The result of the retrieving of the filesystem info.</returns>
        private static BusinessResult<TFileSystemInfo> GetFileSystemInfo(string path, bool checkExists)
        {
            // Relative paths are resolved against the current working directory, as the
            // documentation of this method states.
            return _service.GetFileSystemInfo(path, checkExists);
        }

        /// <summary>
        /// Gets the <typeparamref name="TFileSystemInfo"/> corresponding to the <paramref name="pathList"/>.
        /// </summary>
        /// <param name="pathList">List of path to a file or directory (or both). If this is a relative path, then it is relative to the current working directory.</param>
        /// <param name="checkExists">If true, check that file or directory at the specified path already exists and are of the same kind than the FileSystemInfo.</param>
        /// <returns>The result of the retrieving of the filesystem info.</returns>
        private static BusinessResult<IEnumerable<TFileSystemInfo>> GetFileSystemInfo(IEnumerable<string> pathList, bool checkExists)
        {
            return _service.GetFileSystemInfo(pathList, checkExists);
        }
    }
}
