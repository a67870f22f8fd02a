/*
 * Per-word spam and ham counters for BayesianFilter. Calculate turns them into a spamicity clamped
 * to the range 0.0001 to 0.9999, and the ISerializable members persist the word and both counts.
 */
using System;
using System.Runtime.Serialization;

namespace Limilabs.Mail.Tools.Spam
{
    [Serializable]
    class LearnedWord : ISerializable
    {
        public string Word { get; private set; }

        public int EncounterCount
        {
            get { return SpamCount + HamCount; }
        }

        public int SpamCount { get; private set; }
        public int HamCount { get; private set; }

        public LearnedWord(string word)
        {
            Word = word;
        }

        internal LearnedWord(string word, int spamCount, int hamCount)
        {
            Word = word;
            SpamCount = spamCount;
            HamCount = hamCount;
        }

        public void Spam()
        {
            SpamCount += 1;
        }

        public void Ham()
        {
            HamCount += 1;
        }

        public Spamicity Calculate(double spamBias, double hamBias)
        {
            // p = S·sb / (S·sb + H·hb). With 3 spam, 1 ham and both biases at 0.5, this is 1.5 /
            // 2.0 = 0.75.
            var spamicity = (SpamCount * spamBias) / ((SpamCount * spamBias) + (HamCount * hamBias));
            // Clamping keeps ln(p) and ln(1-p) finite in the combining step. For example, 5 spam
            // and 0 ham would give 1.0, which becomes 0.9999.
            if (spamicity > 0.9999)
                spamicity = 0.9999;
            if (spamicity < 0.0001)
                spamicity = 0.0001;

            return new Spamicity(Word, spamicity);
        }

        public override string ToString()
        {
            // Shows the spamicity with equal biases and the total encounter count.
            return String.Format("{0} ({1})", Calculate(0.5, 0.5), EncounterCount);
        }


        /// <summary>
        /// The keys must match those written in GetObjectData.
        /// </summary>
        protected LearnedWord(SerializationInfo info, StreamingContext context)
        {
            Word = (string)info.GetValue("Word", typeof(string));
            SpamCount = (int)info.GetValue("SpamCount", typeof(int));
            HamCount = (int)info.GetValue("HamCount", typeof(int)); 
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Word", Word);
            info.AddValue("SpamCount", SpamCount);
            info.AddValue("HamCount", HamCount); 
        }
    }
}
