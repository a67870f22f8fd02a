using System.Collections.ObjectModel;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Liste de <see cref="Lanlavik.Data.Messaging.Receiver"/>.
    /// </summary>
    public class ReceiverCollection : Collection<Receiver>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReceiverCollection"/> class.
        /// </summary>
        public ReceiverCollection() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReceiverCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public ReceiverCollection(Collection<Receiver> collection) : base(collection) { }
    }
}
