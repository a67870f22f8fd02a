using System.IO;

namespace Limilabs.Mail.Tools.Spam
{
    /// <summary>
    /// Framework used for testing email filters e.g. BayesianMailFilter
    /// </summary>
    /// <remarks>To improve resulats feed your filter (ham and spam) with largest collection possible.</remarks>
    public class SpamFilterTeacher
    {
        readonly ISpamFilter _filter;

        /// <summary>
        /// The filter is shared, so teaching it changes what Test later measures.
        /// </summary>
        public SpamFilterTeacher(ISpamFilter filter)
        {
            _filter = filter;
        }

        /// <summary>
        /// Feed your filter with spam messages (*.eml) organized in subdirectories
        /// </summary>
        /// <param name="path">Path to spam directory</param>
        public void TeachSpam(string path)
        {
            // Every *.eml file in the folder and its subfolders is fed to the filter.
            var files = GetFiles(path);
            foreach (var file in files)
            {
                _filter.LearnSpam(new MailBuilder().CreateFromEmlFile(file));
            }
        }

        /// <summary>
        /// Feed your filter with ham messages (*.eml) organized in subdirectories
        /// </summary>
        /// <param name="path">Path to ham directory</param>
        public void TeachHam(string path)
        {
            var files = GetFiles(path);
            foreach (var file in files)
            {
                _filter.LearnHam(new MailBuilder().CreateFromEmlFile(file));
            }
        }

        /// <summary>
        /// Make sure you are not using the same files for testing and feeding the filter
        /// </summary>
        public SpamTestResults Test(string spamFolder, string hamFolder)
        {
            var result = new SpamTestResults();

            // TEST SPAMS
            var spamFiles = GetFiles(spamFolder);
            foreach (var file in spamFiles)
            {
                var email = new MailBuilder().CreateFromEmlFile(file);
                // A spam file succeeds only when classified as spam; each failure records the file
                // path.
                if (_filter.Examine(email).IsSpam)
                    result.SpamSuccess();
                else
                    result.SpamFailure(file);
            }

            // TEST HAMS
            var hamFiles = GetFiles(hamFolder);
            foreach (var file in hamFiles)
            {
                var email = new MailBuilder().CreateFromEmlFile(file);
                // IsHam is the negation of IsSpam, so each file lands in exactly one bucket.
                if (_filter.Examine(email).IsHam)
                    result.HamSuccess();
                else
                    result.HamFailure(file);
            }

            return result;
        }

        private string[] GetFiles(string folderPath)
        {
            // Recursive search; Directory.GetFiles does not guarantee any order.
            return Directory.GetFiles(folderPath, "*.eml", SearchOption.AllDirectories);
        }
    }
}
