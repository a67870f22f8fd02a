namespace Limilabs.Mail.Tools.Spam
{
    /// <summary>
    /// http://www.paulgraham.com/spam.html
    /// </summary>
    public class BayesianMailFilter : ISpamFilter
    {
        readonly BayesianFilter _bayesian = new BayesianFilter();
        readonly MailKeywordExtractor _keywords = new MailKeywordExtractor();

        /// <summary>
        /// Defaults to 0.5. 0.7 gives more spam on low quality results and treats more hams as spam.
        /// </summary>
        public double SpamBias
        {
            get { return _bayesian.SpamBias; }
            set { _bayesian.SpamBias = value; }
        }

        /// <summary>
        /// Defaults to 0.5. 0.3 gives more ham on low quality results and treats more spam as a ham.
        /// </summary>
        public double HamBias
        {
            get { return _bayesian.HamBias; }
            set { _bayesian.HamBias = value; }
        }

        /// <summary>
        /// Defaults to 0.8
        /// </summary>
        public double SpamThreshold
        {
            get { return _bayesian.SpamThreshold; }
            set { _bayesian.SpamThreshold = value; }
        }

        /// <summary>
        /// Learning and examining use the same keyword extractor, so learned and examined words
        /// match.
        /// </summary>
        public void LearnSpam(IMail email)
        {
            _bayesian.LearnSpam(_keywords.KeywordsFrom(email));
        }

        public void LearnHam(IMail email)
        {
            _bayesian.LearnHam(_keywords.KeywordsFrom(email));
        }

        public SpamResult Examine(IMail email)
        {
            return _bayesian.Examine(_keywords.KeywordsFrom(email));
        }

        /// <summary>
        /// Only word counts are saved; bias and threshold settings are not stored.
        /// </summary>
        public void Save(string path)
        {
            _bayesian.Save(path);
        }

        /// <summary>
        /// Replaces everything learned so far with the file contents.
        /// </summary>
        public void Load(string path)
        {
            _bayesian.Load(path);
        }
    }
}
