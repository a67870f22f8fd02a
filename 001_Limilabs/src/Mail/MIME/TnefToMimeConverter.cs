/*
 * Turns each attachment of a parsed TNEF message into a standalone MimeData part, copying its file
 * name and bytes.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.Tnef;

namespace Limilabs.Mail.MIME
{
    class TnefToMimeConverter
    {
        readonly TnefMessage _message;

        public TnefToMimeConverter(TnefMessage message)
        {
            Argument.IsNotNull(message, "message");
            _message = message;
        }

        public List<MimeData> ExtractAttachments()
        {
            // One MimeData per TNEF attachment, in the same order; an empty list when there are
            // none.
            return _message.Attachments.ConvertAll(tnef => CreateAttachment(tnef));
        }

        static MimeData CreateAttachment(TnefAttachment tnef)
        {
            var attachment = new MimeFactory().CreateMimeData();
            attachment.FileName = tnef.GetFileName();
            // Setting Data makes the part pick its transfer encoding from these bytes.
            attachment.Data = tnef.GetData();
            return attachment;
        }
    }
}
