using Limilabs.Mail.Headers;

namespace Limilabs.Mail.Tools
{
    /// <summary>
    /// Bounce examine result.
    /// </summary>
    public class BounceResult
    {
        /// <summary>
        /// Gets a value indicating whether this instance is delivery failure.
        /// </summary>
        /// <value><c>true</c> if this instance is delivery failure; otherwise, <c>false</c>.</value>
        public bool IsDeliveryFailure { get; internal set; }

        /// <summary>
        /// Gets the recipient address.
        /// </summary>
        /// <value>The recipient.</value>
        public string Recipient { get; internal set; }

        /// <summary>
        /// Gets the reason.
        /// </summary>
        /// <value>The reason.</value>
        public string Reason { get; internal set; }

        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <value>The action.</value>
        public DSNAction Action { get; internal set; }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public string Status { get; internal set; }
    }
}
