using System.Collections.Generic;
using System.Globalization;

namespace Limilabs.Mail.Tools.Spam
{
    /// <summary>
    /// Spam test results.
    /// </summary>
    public class SpamTestResults
    {
        /// <summary>
        /// Count of successfully predicted spam emails.
        /// </summary>
        public long SuccessCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Count of all tests.
        /// </summary>
        public long TestsCount
        {
            get;
            private set;
        }

        /// <summary>
        /// List of files predicted as spam, but are in fact hams.
        /// </summary>
        public List<string> FalsePositives
        {
            get;
            private set;
        }

        /// <summary>
        /// List of files not predicted as spams, but are in fact spams.
        /// </summary>
        public List<string> NotMarkedAsSpam
        {
            get;
            private set;
        }

        ///<summary>
        /// Gets the accuracy.
        ///</summary>
        public double Accuracy
        {
            get
            {
                // With no tests recorded TestsCount is zero, so this yields NaN rather than
                // throwing; e.g. 3 successes of 4 tests gives 0.75.
                return SuccessCount / (double)TestsCount;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpamTestResults"/> class.
        /// </summary>
        public SpamTestResults()
        {
            // Both lists start empty so the failure methods and ToString can use them without null
            // checks.
            FalsePositives = new List<string>();
            NotMarkedAsSpam = new List<string>();
        }

        /// <summary>
        /// Converts the value of the current object to its equivalent string representation.
        /// </summary>
        /// <returns>
        /// A string representation of the current object.
        /// </returns>
        public override string ToString()
        {
            return
                "Accuracy=" + Accuracy.ToString("0.0000", CultureInfo.InvariantCulture) +
                ", False positives=" + FalsePositives.Count +
                ", Not marked as spam=" + NotMarkedAsSpam.Count +
                ", Tests count=" + TestsCount;
        }

        /// <summary>
        /// Every outcome bumps TestsCount exactly once, so TestsCount always equals successes plus
        /// both failure lists' counts.
        /// </summary>
        internal void SpamSuccess()
        {
            TestsCount++;
            SuccessCount++;
        }

        /// <summary>
        /// A spam message the filter missed; only the file name is kept, so duplicates are added
        /// again if reported twice.
        /// </summary>
        internal void SpamFailure(string fileName)
        {
            TestsCount++;
            NotMarkedAsSpam.Add(fileName);
        }

        internal void HamSuccess()
        {
            TestsCount++;
            SuccessCount++;
        }

        /// <summary>
        /// A ham message the filter flagged as spam is recorded here as a false positive.
        /// </summary>
        internal void HamFailure(string fileName)
        {
            TestsCount++;
            FalsePositives.Add(fileName);
        }
    }
}
