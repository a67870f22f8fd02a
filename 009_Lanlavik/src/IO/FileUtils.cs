using System;
using System.IO;

namespace Lanlavik.IO
{
    public static class FileUtils
    {
        /// <summary>
        /// A file name in the folder that no file has: the Guid, then a counter if needed.
        /// </summary>
        public static string GetUniqueFileName(string folder, Guid id)
        {
            string path = Path.Combine(folder, id.ToString("N") + ".tmp");
            for (int index = 1; File.Exists(path); index++)
            {
                path = Path.Combine(folder, id.ToString("N") + "_" + index + ".tmp");
            }

            return path;
        }

        /// <summary>
        /// The text of a file without its byte order mark and the blank lines around it.
        /// </summary>
        public static string CutOutString(string text)
        {
            return text?.TrimStart('\uFEFF').Trim();
        }
    }
}
