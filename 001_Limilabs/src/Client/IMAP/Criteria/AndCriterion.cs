/*
 * Combines several criteria into one IMAP search expression by rendering each child in the given
 * order, separated by single spaces, since IMAP ANDs search keys written side by side.
 */
using System.Collections.Generic;

// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP.Criteria
// ReSharper restore CheckNamespace
{
    class AndCriterion : ICriterion
    {
        readonly List<ICriterion> _criterions;

        public AndCriterion(params ICriterion[] criterions)
        {
            _criterions = new List<ICriterion>(criterions);
        }

        #region ICriterion Members

        public void Render(ImapCommand command)
        {
            for (int i = 0; i < _criterions.Count; i++)
            {
                _criterions[i].Render(command);
                // No space follows the last child, so an empty list renders nothing, and IsASCII
                // returns true for it because TrueForAll is true on an empty list.
                if (i != _criterions.Count - 1)
                    command.AddCommand(" ");
            }
        }

        public bool IsASCII()
        {
            return _criterions.TrueForAll(delegate(ICriterion x) { return x.IsASCII(); });
        }

        #endregion
    }
}
