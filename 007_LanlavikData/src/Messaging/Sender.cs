using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Object Emetteur de message
    /// </summary>
    public class Sender : Person
    {
        /// <summary>
        /// Adds nothing to Person.
        /// </summary>
        public Sender() : base() { }
    }
}
