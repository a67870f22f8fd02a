// Stand-in for Microsoft.Owin.FileSystems, which NuGet does not serve here.
// Only the members that IW.Web.Http and the static file stand-in call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Owin.FileSystems
{
    public interface IFileInfo
    {
        string Name { get; }
        long Length { get; }
        DateTime LastModified { get; }
        bool IsDirectory { get; }
        Stream CreateReadStream();
    }

    public interface IFileSystem
    {
        bool TryGetFileInfo(string subpath, out IFileInfo fileInfo);
        bool TryGetDirectoryContents(string subpath, out IEnumerable<IFileInfo> contents);
    }

    /// <summary>Files below a root folder of the disc; paths leaving the root are refused.</summary>
    public class PhysicalFileSystem : IFileSystem
    {
        public PhysicalFileSystem(string root)
        {
            Root = Path.GetFullPath(root ?? throw new ArgumentNullException(nameof(root)));
            if (!Root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                Root += Path.DirectorySeparatorChar;
            }
        }

        public string Root { get; }

        private string GetFullPath(string subpath)
        {
            string relative = (subpath ?? string.Empty).TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
            string fullPath = Path.GetFullPath(Path.Combine(Root, relative));
            return (fullPath + Path.DirectorySeparatorChar).StartsWith(Root, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        public bool TryGetFileInfo(string subpath, out IFileInfo fileInfo)
        {
            string fullPath = GetFullPath(subpath);
            fileInfo = fullPath != null && File.Exists(fullPath) ? new PhysicalFileInfo(new FileInfo(fullPath)) : null;
            return fileInfo != null;
        }

        public bool TryGetDirectoryContents(string subpath, out IEnumerable<IFileInfo> contents)
        {
            string fullPath = GetFullPath(subpath);
            contents = null;
            if (fullPath == null || !Directory.Exists(fullPath))
            {
                return false;
            }
            contents = new DirectoryInfo(fullPath).EnumerateFileSystemInfos()
                .Select(info => (IFileInfo)new PhysicalFileInfo(info)).ToList();
            return true;
        }

        private sealed class PhysicalFileInfo : IFileInfo
        {
            private readonly FileSystemInfo _info;

            public PhysicalFileInfo(FileSystemInfo info)
            {
                _info = info;
            }

            public string Name => _info.Name;
            public long Length => (_info as FileInfo)?.Length ?? -1;
            public DateTime LastModified => _info.LastWriteTimeUtc;
            public bool IsDirectory => _info is DirectoryInfo;
            public Stream CreateReadStream() => new FileStream(_info.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
    }
}
