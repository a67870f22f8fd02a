using System;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Object Destinataire de message
    /// </summary>
    public class Receiver : Person
    {
        /// <summary>
        /// Adds nothing to Person.
        /// </summary>
        public Receiver() : base() { }
    }
}
