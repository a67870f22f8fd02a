// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP.Criteria
// ReSharper restore CheckNamespace
{
    class FromCriterion : KeyValueCriterion
    {
        /// <summary>
        /// Renders as FROM followed by the value.
        /// </summary>
        public FromCriterion(string from) : base("FROM", from)
        {
        }
    }
}
