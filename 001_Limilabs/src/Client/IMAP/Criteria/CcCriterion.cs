// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP.Criteria
// ReSharper restore CheckNamespace
{
    class CcCriterion : KeyValueCriterion
    {
        /// <summary>
        /// Renders as CC followed by the value.
        /// </summary>
        public CcCriterion(string cc) : base("CC", cc)
        {
        }
    }
}
