/*
 * The outcome of one examination: the combined spam probability and the verdict from comparing it
 * with the threshold. IsHam is the negation of IsSpam.
 */
namespace Limilabs.Mail.Tools.Spam
{
    public class SpamResult
    {
        public double Probability { get; private set; }
        public bool IsSpam { get; private set; }

        public bool IsHam
        {
            get { return !IsSpam; }
        }

        internal SpamResult(double probability, bool isSpam)
        {
            Probability = probability;
            IsSpam = isSpam;
        }
    }
}
