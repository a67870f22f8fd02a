using System.Collections.Generic;
using System.Collections.ObjectModel;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers;
using Limilabs.Mail.Headers.Listeners;
using Limilabs.Mail.Headers.Listeners.Date;

namespace Limilabs.Mail.MIME
{
	/// <summary>
	/// Delivery status report body: one block of per-message fields followed by one block per
	/// recipient, blocks separated by empty lines.
	/// </summary>
	[System.Serializable]
	public class MimeDeliveryStatusNotification : MimeText
	{
		private HeaderCollection _fieldsInsideBody;

		readonly StringHeader _reportingMTAListener = new StringHeader("Reporting-MTA");

		readonly StringHeader _receivedFromMTAListener = new StringHeader("Received-From-MTA");
        
		readonly DateTimeHeader _arrivalDateListener = new DateTimeHeader("Arrival-Date");
        
		readonly DateTimeHeader _dateListener = new DateTimeHeader("Date");

        readonly List<RecipientDeliveryStatusNotification> _recipients = new List<RecipientDeliveryStatusNotification>();

		/// <summary>
		/// Initializes a new instance of the <see cref="MimeDeliveryStatusNotification"/> class.
		/// </summary>
		/// <param name="headers">Mime headers.</param>
		internal MimeDeliveryStatusNotification(HeaderCollection headers) : base(headers)
		{
		}

		/// <summary>
		/// Base processing runs first so Text holds the body before it is split into field blocks.
		/// </summary>
		internal override void ProcessData()
		{
			base.ProcessData();

		    // Always returns at least one block, so index 0 is valid even for an empty body.
		    var fieldsBlocks = SplitByEmptyLine();

		    _fieldsInsideBody = HeaderCollection.Parse(fieldsBlocks[0]);

            // Listeners are attached after parsing, so their values come from the fields already
            // in the collection.
            _fieldsInsideBody.AddListener(_reportingMTAListener);
            _fieldsInsideBody.AddListener(_receivedFromMTAListener);
            _fieldsInsideBody.AddListener(_arrivalDateListener);
            _fieldsInsideBody.AddListener(_dateListener);

		    // Blocks after the first each become one recipient; empty blocks from repeated blank
		    // lines also become recipients with no fields.
		    for (int i = 1; i < fieldsBlocks.Count; i++)
		    {
                _recipients.Add(new RecipientDeliveryStatusNotification(fieldsBlocks[i]));
		    }
            // With a single block there is no separate recipient section, so the message-level
            // block is read again as the only recipient.
            if (fieldsBlocks.Count == 1) //Sometime RFC822 Headers are included inside header (there is not empty line between)
            {
                _recipients.Add(new RecipientDeliveryStatusNotification(fieldsBlocks[0]));
                
            }
		}

        /// <summary>
        /// Splits Message/Diagnostic-Status body lines (as List)
        /// to Message-Status fields and Recipient-status fields (as List-of-List)
        /// </summary>
        /// <returns>List of groups (List)</returns>
        private List<List<string>> SplitByEmptyLine()
        {
            var blocks = new List<List<string>>();
            var block = new List<string>();
            blocks.Add(block);

            // Every empty line opens a new block, so "a", "", "b" gives two blocks and a trailing
            // empty line gives an empty last block.
            foreach (var line in new Text(Text).ReadLines())
            {
                if (line == string.Empty)
                {
                    block = new List<string>();
                    blocks.Add(block);
                }
                else
                {
                    block.Add(line);
                }
            }

            return blocks;
        }

        /// <summary>
        /// MessageDeliveryStatus combines one more MesageFieldsPerRecipientDeliveryStatus
        /// each separated by empty line.
        /// 
        /// This MessageFieldsPerRecipientDeliveryStatus is always present.
        /// First one contains Status DSN fields (optional)
        /// and MTA related Status fields (optional).
        /// 
        /// Second, Third etc. are related to each recipient
        /// and must be identified by FinalRecipient field, which comes
        /// first RFC 3464, section 2.3.2
        /// </summary>
        public string this[string name]
		{
			// Looks up message-level fields only, from the first block; recipient fields are read
			// through Recipients.
			get { return _fieldsInsideBody[name]; }
		}

		public string ReportingMTA
		{
            get
            {
                return _reportingMTAListener.Value;
            }
		}

        public string ReceivedFromMTA
        {
            get
            {
                return _receivedFromMTAListener.Value;
            }
        }

        public System.DateTime? ArrivalDate
        {
            get
            {
                return _arrivalDateListener.Value;
            }
        }

        public System.DateTime? Date
        {
            get
            {
                return _dateListener.Value;
            }
        }

        /// <summary>
        /// Returns null when there are no recipients; ProcessData always adds at least one.
        /// </summary>
        public RecipientDeliveryStatusNotification FirstRecipient
        {
            get
            {
                if (_recipients.Count > 0)
                {
                    return _recipients[0];
                }
                return null;
            }
        }
        
        public ReadOnlyCollection<RecipientDeliveryStatusNotification> Recipients
        {
            get
            {
                // A read-only wrapper over the live list, not a copy.
                return _recipients.AsReadOnly();
            }
        }
	}
}
