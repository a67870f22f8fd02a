/*
 * A sort key that writes only its stored name into an IMAP command.
 */
namespace Limilabs.Client.IMAP.Sort
{
    internal class KeySorter : ISorter
    {
        private readonly string _name;
        public KeySorter(string name)
        {
            _name = name;
        }

        public void Render(ImapCommand command)
        {
            // The name is added as given, without quoting or checks.
            command.AddCommand(_name);
        }
    }
}
