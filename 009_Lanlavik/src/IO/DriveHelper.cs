using System;
using System.IO;

namespace Lanlavik.IO
{
    public static class DriveHelper
    {
        /// <summary>
        /// Free bytes available on the drive of the path.
        /// </summary>
        public static long GetFreeSpace(string path)
        {
            Requires.NotNullOrEmpty(path, nameof(path));
            string root = Path.GetPathRoot(Path.GetFullPath(path));
            return new DriveInfo(root).AvailableFreeSpace;
        }

        /// <summary>
        /// Whether the drive ("X:" or "X:\") exists and is ready.
        /// </summary>
        public static bool IsMapDrive(string drive)
        {
            if (string.IsNullOrEmpty(drive))
            {
                return false;
            }

            string name = drive.TrimEnd('\\', '/');
            foreach (DriveInfo info in DriveInfo.GetDrives())
            {
                if (string.Equals(info.Name.TrimEnd('\\', '/'), name, StringComparison.OrdinalIgnoreCase))
                {
                    return info.IsReady;
                }
            }

            return false;
        }
    }
}
