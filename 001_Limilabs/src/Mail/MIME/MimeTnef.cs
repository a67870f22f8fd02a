/*
 * Wraps a TNEF attachment: once data processing finishes, its Data is parsed into a TnefMessage.
 * That message is then converted on request into MIME attachments, calendar parts or RTF text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Limilabs.Mail.Headers;
using Limilabs.Mail.Tnef;

namespace Limilabs.Mail.MIME
{
    [Serializable]
    class MimeTnef:MimeData
    {
        #region Properties (1) 

        public TnefMessage Message { get; private set; }

        #endregion Properties 

        #region Constructors (1) 

        internal MimeTnef(HeaderCollection headers)
            : base(headers)
        {
        }

        #endregion Constructors

        #region Methods (3) 

        internal override void ProcessData()
        {
            // Base processing runs first so that Data is filled before the parser reads it.
            base.ProcessData();
            Message = new TnefParser(new MemoryStream(Data))
                .Parse();
        }

        /// <summary>
        /// Extracts original attachments stored in the message.
        /// </summary>
        public List<MimeData> ExtractAttachments()
        {
            // Without a parsed message, the TNEF part itself is returned as the only attachment,
            // so it is kept rather than dropped.
            if (Message == null)
                return new List<MimeData> { this };

            var converter = new TnefToMimeConverter(Message);
            return converter.ExtractAttachments();
        }

        public List<MimeCalendar> ExtractAppointments()
        {
            // An unparsed part gives no appointments here, and GetRtf returns null for the same
            // case.
            if (Message == null)
                return new List<MimeCalendar>();

            var converter = new TnefToVCalendarConverter(Message);
            return converter.ExtractAppointments();
        }

        /// <summary>
        /// RTF version of the message.
        /// </summary>
        public string GetRtf()
        {
            if (Message == null)
                return null;

            return Message.GetRtfBody();
        }

        #endregion Methods 
    }
}
