// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP.Criteria
// ReSharper restore CheckNamespace
{
    class BodyCriterion : KeyValueCriterion
    {
        /// <summary>
        /// Renders as BODY followed by the value.
        /// </summary>
        public BodyCriterion(string body) : base("BODY", body)
        {
        }
    }
}
