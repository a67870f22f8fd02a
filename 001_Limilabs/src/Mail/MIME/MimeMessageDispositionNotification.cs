/*
 * Parses the body of a message disposition notification as one block of header fields and exposes
 * selected fields through listeners attached to that block. _fieldsInsideBody stays null until
 * ProcessData runs, so the indexer and every property depend on ProcessData having run first. The
 * indexer returns raw field text by name, and the properties return the values the listeners
 * parsed.
 */
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers;
using Limilabs.Mail.Headers.Listeners;
using Limilabs.Mail.Headers.Listeners.BrackedId;

namespace Limilabs.Mail.MIME
{
	[System.Serializable]
	public class MimeMessageDispositionNotification : MimeText
	{
		private HeaderCollection _fieldsInsideBody;

		readonly Rfc822AddressHeader _finalRecipientListener = new Rfc822AddressHeader("Final-Recipient");

		readonly BracketIdHeader _originalMessageIDListener = new BracketIdHeader("Original-Message-ID");

		/// <summary>
		/// Created without a field name, unlike the other listeners, and supplies ActionMode,
		/// SendingMode and Type.
		/// </summary>
		readonly MessageDispositionHeader _dispositionListener = new MessageDispositionHeader();

		internal MimeMessageDispositionNotification(HeaderCollection headers) : base(headers)
		{
		}

		/// <summary>
		/// Runs the base processing before reading Text. Unlike a delivery status report, the whole
		/// body is parsed as a single header block with no split on empty lines.
		/// </summary>
		internal override void ProcessData()
		{
			base.ProcessData();

			_fieldsInsideBody = HeaderCollection.Parse(Text);

			_fieldsInsideBody.AddListener(_finalRecipientListener);
			_fieldsInsideBody.AddListener(_originalMessageIDListener);
			_fieldsInsideBody.AddListener(_dispositionListener);
		}

		/// <summary>
		/// Get MDN informational field based on its name. RFC 3798, section 3.2.1. Syntax.
		/// </summary>
		/// <param name="name">Name of the field, for example Reporting-UA.</param>
		public string this[string name]
		{
			get { return _fieldsInsideBody[name]; }
		}
		
		public string FinalRecipient
		{
            get
            {
                // Returns the address the listener parsed rather than the raw field text, which is
                // still available through this["Final-Recipient"].
                return _finalRecipientListener.Address;
            }
		}

        public string OriginalMessageID
        {
            get
            {
                return _originalMessageIDListener.Value;
            }
        }

        public DispositonActionMode ActionMode
        {
            get
            {
                return _dispositionListener.ActionMode;
            }
        }

        public DispositonSendingMode SendingMode
        {
            get
            {
                return _dispositionListener.SendingMode;
            }
        }

        public DispositonType Type
        {
            get
            {
                return _dispositionListener.Type;
            }
        }
	}
}
