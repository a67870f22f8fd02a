/*
 * Deletes a folder, and with recursive set, first clears the attributes of every file below it,
 * read-only ones included.
 */
using System.IO;

namespace Lanlavik.IO
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Deletes the folder if it exists, read-only files included.
        /// </summary>
        public static void Delete(string path, bool recursive)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            if (recursive)
            {
                foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                {
                    // Directory.Delete fails on a read-only file, so each file is set to Normal
                    // before the delete.
                    File.SetAttributes(file, FileAttributes.Normal);
                }
            }

            Directory.Delete(path, recursive);
        }
    }
}
