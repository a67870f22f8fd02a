// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP.Criteria
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Renders the constant IMAP search key ALL, which matches every message; IsASCII is always
    /// true because that text is fixed ASCII.
    /// </summary>
    class AllCriterion : ICriterion
    {
        #region ICriterion Members

        public void Render(ImapCommand command)
        {
            command.AddCommand("ALL");
        }

        public bool IsASCII()
        {
            return true;
        }

        #endregion
    }
}
