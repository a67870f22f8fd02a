/*
 * Holds the fields of one per-recipient block in a delivery status report. The constructor parses
 * the given lines into a header collection and registers five listeners that back the typed
 * properties. The indexer returns raw field values by name from that collection.
 */
using System.Collections.Generic;
using Limilabs.Mail.Headers;
using Limilabs.Mail.Headers.Listeners;

namespace Limilabs.Mail.MIME
{
    public class RecipientDeliveryStatusNotification
    {
        /// <summary>
        /// Parsed once in the constructor and never replaced, so the indexer and the listeners all
        /// read from the same fields.
        /// </summary>
        readonly HeaderCollection _fields;

        readonly Rfc822AddressHeader _originalRecipientListener = new Rfc822AddressHeader("Original-Recipient");
        
        readonly Rfc822AddressHeader _finalRecipientListener = new Rfc822AddressHeader("Final-Recipient");

        /// <summary>
        /// Created without a field name, unlike the other four listeners.
        /// </summary>
        readonly DSNActionHeader _actionListener = new DSNActionHeader();
      
        readonly StringHeader _diagnosticCodeListener = new StringHeader("Diagnostic-Code");

        readonly StringHeader _statusListener = new StringHeader("Status");
        
        /// <summary>
        /// Takes one block of lines without its separating empty line.
        /// MimeDeliveryStatusNotification passes each block after the first, or the only block when
        /// the body has no empty line.
        /// </summary>
        internal RecipientDeliveryStatusNotification(List<string> lines)
        {
            _fields = HeaderCollection.Parse(lines);

            _fields.AddListener(_actionListener);
            _fields.AddListener(_diagnosticCodeListener);
            _fields.AddListener(_statusListener);
            _fields.AddListener(_originalRecipientListener);
            _fields.AddListener(_finalRecipientListener);
        }

        /// <summary>
        /// Get delivery status notificaion value based on field name.
        /// You'll find all available fields in RFC 3464, Section 2.3
        /// </summary>
        /// <param name="name">Name of the field (for example Diagnostic-Code).</param>
        public string this[string name]
        {
            get { return _fields[name]; }
        }

        public DSNAction Action
        {
            get
            {
                return _actionListener.Value;
            }
        }

        public string DiagnosticCode
        {
            get
            {
                return _diagnosticCodeListener.Value;
            }
        }

        public string Status
        {
            get
            {
                return _statusListener.Value;
            }
        }

        public string OriginalRecipient
        {
            get
            {
                // Both recipient properties return the listener's parsed Address, not the raw
                // field, for example this["Original-Recipient"].
                return _originalRecipientListener.Address;
            }
        }

        public string FinalRecipient
        {
            get
            {
                return _finalRecipientListener.Address;
            }
        }
    }
}
