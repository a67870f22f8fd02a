/*
 * Reads a delivery status notification attached to the email and reports its first recipient as
 * the bounced address.
 */
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;

namespace Limilabs.Mail.Tools
{
    class MimeReportBounce : IBounce
    {
        public BounceResult Examine(IMail email)
        {
            var result = new BounceResult();

            var notification = email.Attachments.Find(x => x is MimeDeliveryStatusNotification) as MimeDeliveryStatusNotification;
            if (notification != null)
            {
                var recipient = notification.FirstRecipient;
                // Only Delayed or Failed actions fill in the recipient, action, status and reason;
                // any other action leaves them unset.
                if (recipient.Action == DSNAction.Delayed || recipient.Action == DSNAction.Failed)
                {
                    // The original recipient is used when present; otherwise the final recipient
                    // is taken.
                    result.Recipient = recipient.OriginalRecipient ?? recipient.FinalRecipient;
                    result.Action = recipient.Action;
                    result.Status = recipient.Status;
                    result.Reason = recipient.DiagnosticCode;
                }
                // Any attached notification marks the email as a failure, whatever its action.
                result.IsDeliveryFailure = true;
            }

            return result;
        }
    }
}
