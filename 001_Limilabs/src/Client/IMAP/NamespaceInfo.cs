namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// NamespaceInformation.
    /// </summary>
    public class NamespaceInfo
    {
        /// <summary>
        /// Prefix. To list mailboxes, type optional reference name
        /// then root.
        /// Example: LIST "" ppp/   Returns all mailboxes under ppp/.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Name mailbox's hierarchy separator.
        /// </summary>
        public char? SeparatorCharacter { get; private set; }

        /// <summary>
        /// The separator is nullable so that its absence stays distinct from any character.
        /// </summary>
        internal NamespaceInfo( string name, char? separatorCharacter )
        {
            Name = name;
            SeparatorCharacter = separatorCharacter;
        }
    }
}
