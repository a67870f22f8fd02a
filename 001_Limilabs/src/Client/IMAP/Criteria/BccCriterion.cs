// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP.Criteria
// ReSharper restore CheckNamespace
{
    class BccCriterion : KeyValueCriterion
    {
        /// <summary>
        /// Renders as BCC followed by the value.
        /// </summary>
        public BccCriterion(string bcc) : base("BCC", bcc)
        {
        }
    }
}
