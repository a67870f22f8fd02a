using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP.Infrastructure
{
    /// <summary>
    /// Holds single part of a command.
    /// </summary>
    class CommandPart
    {
    }
}
