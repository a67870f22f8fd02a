// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP.Criteria
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Searches a named header field; the header name and value are held as a KeyValueCriterion, so
    /// its rendering and its ASCII check are reused.
    /// </summary>
    class HeaderCriterion : ICriterion
    {
        readonly KeyValueCriterion _headerCriterion;

        public HeaderCriterion(string header, string value)
        {
            _headerCriterion = new KeyValueCriterion(header, value);
        }

        #region ICriterion Members

        public void Render(ImapCommand command)
        {
            // HEADER and a space must come first, giving HEADER followed by the header name and
            // then the value.
            command.AddCommand("HEADER");
            command.AddCommand(" ");
            _headerCriterion.Render(command);
        }

        public bool IsASCII()
        {
            return _headerCriterion.IsASCII();
        }

        #endregion
    }
}
