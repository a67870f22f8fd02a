/*
 * Checks message objects before a send and collects every problem found into one BusinessResult
 * instead of stopping at the first. ValidateSmtpSendMailContext fills in a missing sender address,
 * then checks the subject and recipients. CheckSendMailContextInternal checks the parameters, the
 * message itself and the attachment files on disk. The two methods don't call each other, so the
 * caller decides which checks run and in what order.
 */
using IW;
using IW.Messaging;
using Lanlavik.Data.Internal;
using System.IO;
using System.Linq;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Fournit des méthode permettant d'effectuer des contrôles sur les objets de messagerie.
    /// </summary>
    internal static class MessageValidationHelper
    {
        /// <summary>
        /// Contrôle les informations nécessaires à l'envoi de message. Multi-error
        /// </summary>
        internal static BusinessResult ValidateSmtpSendMailContext(Message message, MessagingParameter messagingParameters)
        {
            var msgResult = new BusinessResult();

            // A missing or empty sender address is replaced with
            // messagingParameters.AccountAddress, and a Sender is created if there is none. This
            // changes the caller's message rather than reporting an error.
            if (message.Sender == null || string.IsNullOrEmpty(message.Sender.EMail))
            {
                if (message.Sender == null)
                    message.Sender = new Sender();

                message.Sender.EMail = messagingParameters.AccountAddress;
            }

            if (string.IsNullOrEmpty(message.Title))
            {
                msgResult.AddError(BusinessErrorKinds.Message.ObjectVoid,
                                   ResourceTypes.Framework,
                                   "Messaging.Common.NoSendWithoutObject");
            }

            // The error is added only when all three lists are empty. For example, a message with
            // a single blind-copy address passes.
            if (message.To.Count == 0 &&
                message.CarbonCopy.Count == 0 &&
                message.BlindCarbonCopy.Count == 0)
            {
                msgResult.AddError(BusinessErrorKinds.Message.ReceiverRequired,
                                   ResourceTypes.Framework,
                                   "Messaging.MessageEditForm.ReceiverRequired");
            }

            return msgResult;
        }

        /// <summary>
        /// Contrôle les informations nécessaires à l'envoi de message. Multi-error
        /// </summary>
        internal static BusinessResult CheckSendMailContextInternal(Message message, MessagingParameter messagingParameters)
        {
            var msgResult = new BusinessResult();

            // A missing parameter object is recorded, but checking continues, so a null message as
            // well yields two errors.
            if (messagingParameters == null)
            {
                msgResult.AddError(BusinessErrorKinds.Message.MessageContextVoid,
                                          ResourceTypes.Framework,
                                          "Messaging.Common.NoSendWithoutParameters");
            }


            if (message == null)
            {
                msgResult.AddError(BusinessErrorKinds.Message.MessageVoid,
                                   ResourceTypes.Framework,
                                   "Messaging.Common.NoSendWithoutMessage");

                // Returns early because the attachments can't be inspected without a message.
                return msgResult;
            }

            if (message.Attachment != null && message.Attachment.Any())
            {
                foreach (MessageAttachment fichiers in message.Attachment)
                {
                    // Each attachment path not found on disk adds its own error carrying that
                    // path, so three missing files give three errors.
                    if (!(File.Exists(fichiers.Path)))
                    {
                        msgResult.AddError(
                        BusinessErrorKinds.Message.AttachmentControlError,
                        ResourceTypes.Framework,
                        "Messaging.Common.MessageAttachmentError",
                        fichiers.Path);
                    }
                }
            }

            return msgResult;
        }
    }
}
