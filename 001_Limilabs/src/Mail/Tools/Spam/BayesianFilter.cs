/*
 * A word-level Bayesian spam classifier. The Learn methods count spam and ham occurrences per
 * word, in the original case and in lowercase. Examine gives each word a spamicity, keeps the 15
 * farthest from 0.5 and combines them into one probability, which is compared with SpamThreshold.
 * Words seen no more than WordEncounterThreshold times score SpamBias. Save and Load store the
 * counts as binary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Limilabs.Infrastructure.IO;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.Tools.Spam
{
    internal class BayesianFilter
    {
        /// <summary>
        /// The indexer returns null for unknown words, and Learn and Spamicity rely on that.
        /// </summary>
        SafeDictionary<string, LearnedWord> _dictionary = new SafeDictionary<string, LearnedWord>();

        public double SpamBias { get; set; }
        public double HamBias { get; set; }
        public double SpamThreshold { get; set; }
        public int WordEncounterThreshold { get; set; }

        public BayesianFilter()
        {
            SpamBias = 0.5;
            HamBias = 0.5;
            SpamThreshold = 0.8;
            WordEncounterThreshold = 3;
        }

        LearnedWord Learn(string word)
        {
            var result = _dictionary[word];
            if (result == null)
            {
                result = new LearnedWord(word);
                _dictionary.Add(word, result);
            }
            return result;
        }

        public void LearnSpam(IEnumerable<string> words)
        {
            foreach (var word in words)
            {
                Learn(word).Spam();

                // A mixed-case word is counted under both forms: "Offer" raises both "Offer" and
                // "offer", while "offer" is counted once.
                var lower = word.ToLowerInvariant();
                if (lower != word)
                {
                    Learn(lower).Spam();
                }
            }
        }
        public void LearnHam(IEnumerable<string> words)
        {
            foreach (var word in words)
            {
                Learn(word).Ham();

                var lower = word.ToLowerInvariant();
                if (lower != word)
                {
                    Learn(lower).Ham();
                }
            }
        }

        internal Spamicity Spamicity(string word)
        {
            var learned = _dictionary[word];
            // Falls back to the lowercase entry when the exact form is missing or seen too rarely.
            if (IsWorthless(learned))
            {
                learned = _dictionary[word.ToLowerInvariant()];
            }
            // A word still without enough counts scores SpamBias, by default 0.5. That gives a
            // distinctiveness of 0, so it ranks below any learned word.
            if (IsWorthless(learned))
                return new Spamicity(word, SpamBias);

            return learned.Calculate(SpamBias, HamBias);
        }

        private bool IsWorthless(LearnedWord spamicity)
        {
            // The count must be strictly above the threshold. With the default of 3, a word seen 3
            // times is ignored and one seen 4 times counts.
            return spamicity == null || !(spamicity.EncounterCount > WordEncounterThreshold);
        }

        List<Spamicity> GetTopDistictiveSpamacities(IEnumerable<string> words)
        {
            var list = new List<Spamicity>();
            foreach (var word in words)
            {
                list.Add(Spamicity(word));
            }

            // Sorted by descending distinctiveness before taking up to 15. A word repeated in the
            // input is scored and ranked once per occurrence.
            list.Sort((x, y) => y.Distinctivness.CompareTo(x.Distinctivness));
            list = list.TakeUpTo(15);
            return list;
        }

        /// <summary>
        /// http://spambayes.sourceforge.net/background.html
        /// </summary>
        double SpamProbability(IEnumerable<string> words)
        {
            var list = GetTopDistictiveSpamacities(words);

            var f = 0.0;
            foreach (var s in list)
            {
                // f sums ln((1-p)/p) and the result is 1/(1+e^f). One word at 0.9 gives f ≈ -2.197
                // and a result of 0.9; two such words give about 0.988; no words give 0.5.
                f += Math.Log(1.0 - s.Value) - Math.Log(s.Value);
            }
            var result = 1d / (1d + Math.Exp(f));
            return result;
        }

        public SpamResult Examine(IEnumerable<string> words)
        {
            double result = SpamProbability(words);
            // A probability equal to the threshold counts as spam, and the default threshold is
            // 0.8.
            return new SpamResult(result, result >= SpamThreshold);
        }

        public void Save(string parh)
        {
            using (Stream stream = File.Create(parh))
            using (var writer = new System.IO.BinaryWriter(stream))
            {
                // The layout is an Int32 word count, then for each word a length-prefixed string
                // and two Int32 values, spam before ham. Load reads the same order.
                var words = new List<LearnedWord>(_dictionary.Values);
                writer.Write(words.Count);
                foreach (var word in words)
                {
                    writer.Write(word.Word);
                    writer.Write(word.SpamCount);
                    writer.Write(word.HamCount);
                }
            }
        }

        public void Load(string path)
        {
            var dictionary = new SafeDictionary<string, LearnedWord>();
            using (Stream stream = File.OpenRead(path))
            using (var reader = new System.IO.BinaryReader(stream))
            {
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var word = new LearnedWord(reader.ReadString(), reader.ReadInt32(), reader.ReadInt32());
                    dictionary.Add(word.Word, word);
                }
            }
            // The new dictionary replaces the old one only after the whole file has been read, so
            // a read failure keeps the previous counts.
            _dictionary = dictionary;
        }
    }
}
