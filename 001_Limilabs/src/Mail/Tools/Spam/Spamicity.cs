/*
 * One word's spam probability paired with its distinctiveness, which is the distance from a
 * neutral 0.5 and is used to rank words. For example, both 0.9 and 0.1 give 0.4. ToString prints
 * four decimals in invariant culture, such as "0.7500: word".
 */
using System;
using System.Globalization;

namespace Limilabs.Mail.Tools.Spam
{
    internal class Spamicity
    {
        public string Word { get; private set; }
        public double Value { get; private set; }

        /// <summary>
        /// http://spambayes.sourceforge.net/background.html
        /// </summary>
        public double Distinctivness { get; private set; }

        public Spamicity(string word, double spamicity)
        {
            Word = word;
            Value = spamicity;
            Distinctivness = Math.Abs(0.5 - spamicity);
        }

        public override string ToString()
        {
            return String.Format("{0}: {1}", Value.ToString("0.0000", CultureInfo.InvariantCulture), Word);
        }
    }
}
