using System;
using System.Globalization;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Represents archive comment structure
    /// </summary>
    public class ArchiveComment
    {
        /// <summary>
        /// Archive comments sepearator string
        /// </summary>
        private const char Separator = ';';

        /// <summary>
        /// Gets or sets the version of archive contents.
        /// </summary>
        /// <value>The version.</value>
        public string Version { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the application for which the archive has been generated.
        /// </summary>
        /// <value>The name of the application.</value>
        public string ApplicationName { get; set; }
        
        /// <summary>
        /// Gets or sets relative path to setup.exe contained within the archive (empty if no stub setup is available).
        /// </summary>
        /// <value>The name of the setup exe.</value>
        public string SetupExeName { get; set; }

        /// <summary>
        /// Converts comment object to string
        /// </summary>
        /// <param name="comment">Comment object to convert</param>
        /// <returns>String representation of <see cref="ArchiveComment"/> object</returns>
        public static string ConvertToString(ArchiveComment comment)
        {
            // Writes Version;ApplicationName;SetupExeName, e.g. "2.1;App;bin\Setup.exe". Null
            // parts become empty strings.
            return string.Format(
                CultureInfo.CurrentCulture,
                "{1}{0}{2}{0}{3}",
                Separator,
                comment.Version,
                comment.ApplicationName,
                comment.SetupExeName);
        }

        /// <summary>
        /// Converts formated string to comment object
        /// </summary>
        /// <param name="formatedComment">Formated string to convert</param>
        /// <returns><see cref="ArchiveComment"/> object</returns>
        public static ArchiveComment ConvertFromString(string formatedComment)
        {
            ArchiveComment comment = new ArchiveComment();
            // A value that itself holds ";" shifts the parts that follow. Extra parts past the
            // third are ignored.
            string[] components = formatedComment.Split(new char[] { Separator });

            // ConvertToString always writes three parts, even when they are empty, so fewer than
            // three means the input was not made by it.
            if (components.Length < 3)
            {
                throw new ArgumentException("Too few arguments", "formatedComment");
            }

            comment.Version = components[0];
            comment.ApplicationName = components[1];
            comment.SetupExeName = components[2];

            return comment;
        }
    }
}
