/*
 * Renders a search for messages that carry a flag: system flags are written as their bare name,
 * and any other flag becomes a KEYWORD search built through KeyValueCriterion.
 */
using Limilabs.Infrastructure;

// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP.Criteria
// ReSharper restore CheckNamespace
{
    class HasFlagCriterion : ICriterion
    {
        readonly Flag _flag;

        public HasFlagCriterion(Flag flag)
        {
            _flag = flag;
        }

        #region ICriterion Members

        public void Render(ImapCommand command)
        {
            // Name has the backslash stripped, so Flag.Seen renders as SEEN, which is the IMAP
            // search key for that flag.
            if (_flag.IsSystemFlag)
            {
                command.AddParameter(_flag.Name);
                return;
            }

            new KeyValueCriterion("KEYWORD", _flag.Name).Render(command);
        }

        public bool IsASCII()
        {
            return _flag.Name.IsASCII();
        }

        #endregion
    }
}
