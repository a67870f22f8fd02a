using System;
using System.Linq;
using Lanlavik.Data.Internal;
using System.IO;
using System.Security;
using Lanlavik.Data.Messaging;
using System.Collections.ObjectModel;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Helper de Message
    /// </summary>
    public static class MessageHelper
    {
        /// <summary>
        /// 52428800 bytes is 50 x 1024 x 1024, the largest attachment size accepted; a file of
        /// exactly this size still passes.
        /// </summary>
        private const int MaxLenght = 52428800; // 50 Mo

        /// <summary>
        /// Valide un message sur l'ensemble de ses composants.
        /// </summary>
        /// <param name="message">le message à vérifier</param>
        /// <returns>le résultat métier</returns>
        public static BusinessResult Validate(Message message)
        {
            // A null message yields a warning, not an error, so the result can still count as a
            // success for callers that only look for errors.
            BusinessResult returned = null;
            if (message == null)
            {
                returned = new BusinessResult();
                returned.AddWarning(BusinessErrorKinds.Message.MessageVoid, ResourceTypes.Framework, "Messaging.Common.NoControlWithoutMessage");
            }
            else
            {
                // Recipient checks run first and attachment results are merged after them, so
                // recipient messages come before attachment messages in the combined result.
                returned = ValidateReceiver(message);
                returned.Merge(ValidateAttachment(message.Attachment));
            }
            return returned;
        }

        /// <summary>
        /// Valide une liste de pièce jointe.
        /// </summary>
        /// <param name="message">le message à vérifier</param>
        /// <returns>le résultat métier</returns>
        public static BusinessResult ValidateAttachment(Message message)
        {
            BusinessResult returned = null;
            if (message == null)
            {
                returned = new BusinessResult();
                returned.AddWarning(BusinessErrorKinds.Message.MessageVoid, ResourceTypes.Framework, "Messaging.Common.NoControlWithoutMessage");
            }
            else
            {
                returned = ValidateAttachment(message.Attachment);
            }
            return returned;
        }

        /// <summary>
        /// Valide une liste de pièce jointe.
        /// </summary>
        /// <param name="attachments">Liste de  pièce jointe à vérifier</param>
        /// <returns>le résultat métier</returns>
        public static BusinessResult ValidateAttachment(Collection<MessageAttachment> attachments)
        {
            BusinessResult returned = new BusinessResult();

            // A null list is only warned about, while an empty list gives an empty result with
            // nothing to report.
            if (attachments == null)
            {
                returned.AddWarning(BusinessErrorKinds.Message.AttachmentVoid, ResourceTypes.Framework, "Messaging.Common.NoControlWithoutAttachmentList");
            }
            else
            {
                foreach (MessageAttachment item in attachments)
                {
                    returned.Merge(ValidateAttachment(item));
                }
            }
            return returned;
        }

        /// <summary>
        /// Valide une pièce jointe.
        /// </summary>
        /// <param name="attachment">Pièce jointe à vérifier</param>
        /// <returns>le résultat métier</returns>
        public static BusinessResult ValidateAttachment(MessageAttachment attachment)
        {
            BusinessResult returned = new BusinessResult();

            // A null attachment is a warning, but an attachment with an empty path is an error.
            if (attachment == null)
            {
                returned.AddWarning(BusinessErrorKinds.Message.AttachmentVoid, ResourceTypes.Framework, "Messaging.Common.NoControlWithoutAttachment");
            }
            else if (string.IsNullOrEmpty(attachment.Path))
            {
                returned.AddError(BusinessErrorKinds.Message.AttachmentVoidError, ResourceTypes.Framework, "Messaging.Common.AttachmentPathError");
            }
            else
            {
                // All three possible errors are built up front, carrying the label when there is
                // one, so every branch below only has to merge the right one.
                BusinessResult fileNotFound = new BusinessResult();
                BusinessResult fileAccessError = new BusinessResult();
                BusinessResult fileMaxLenghtError = new BusinessResult();

                if (string.IsNullOrEmpty(attachment.Label))
                {
                    fileNotFound.AddError(BusinessErrorKinds.Message.AttachmentControlError, ResourceTypes.Framework, "Messaging.Common.AttachmentFileNotDetectedError", attachment.Path);
                    fileAccessError.AddError(BusinessErrorKinds.Message.AttachmentControlError, ResourceTypes.Framework, "Messaging.Common.AttachmentFileAccesError", attachment.Path);
                    fileMaxLenghtError.AddError(BusinessErrorKinds.Message.AttachmentControlError, ResourceTypes.Framework, "Messaging.Common.AttachmentFileMaxLenghtError", attachment.Path);
                }
                else
                {
                    fileNotFound.AddError(BusinessErrorKinds.Message.AttachmentControlError, ResourceTypes.Framework, "Messaging.Common.AttachmentFileNotDetectedErrorWithLabel", attachment.Label, attachment.Path);
                    fileAccessError.AddError(BusinessErrorKinds.Message.AttachmentControlError, ResourceTypes.Framework, "Messaging.Common.AttachmentFileAccesErrorWithLabel", attachment.Label, attachment.Path);
                    fileMaxLenghtError.AddError(BusinessErrorKinds.Message.AttachmentControlError, ResourceTypes.Framework, "Messaging.Common.AttachmentFileMaxLenghtErrorWithLabel", attachment.Label, attachment.Path);
                }

                // fileExist is set only once the file is known to exist and to fit within the size
                // limit, so the catch blocks below can tell an access failure on a real file from
                // a path that could not be checked.
                bool fileExist = false;
                // le program RMTCONME et RMGALEME ne gere pas le cas ou le
                // verif de fichier renvoi les erreurs PathTooLongException ou NotSupportedException
                // du coup on les cumule a l 'erreur NotFound
                try
                {
                    // The constructor can throw for a path that is too long or badly formed, and
                    // Exists or Length can fail on access rights; all of these land in the catch
                    // blocks below.
                    FileInfo fi = new FileInfo(attachment.Path);
                    if (!fi.Exists)
                    {
                        returned.Merge(fileNotFound);
                    }
                    else if (fi.Length > MaxLenght)
                    {
                        returned.Merge(fileMaxLenghtError);
                    }
                    else
                    {
                        fileExist = true;
                        // The file is opened and closed at once just to prove it can be read; a
                        // locked or denied file throws here with fileExist already true, which
                        // gives the access error.
                        using (fi.OpenRead())
                        {
                        }
                    }
                }
                catch (SecurityException)
                {
                    // A security failure is reported as not found, whatever stage it happened at.
                    returned.Merge(fileNotFound);
                }
                catch (UnauthorizedAccessException)
                {
                    if (!fileExist)
                    {
                        returned.Merge(fileNotFound);
                    }
                    else
                    {
                        returned.Merge(fileAccessError);
                    }
                }
                catch (PathTooLongException)
                {
                    // A path that is too long can only fail before the existence check, so it
                    // always counts as not found.
                    returned.Merge(fileNotFound);
                }
                catch (NotSupportedException)
                {
                    if (!fileExist)
                    {
                        returned.Merge(fileNotFound);
                    }
                    else
                    {
                        returned.Merge(fileAccessError);
                    }
                }
                catch (IOException)
                {
                    if (!fileExist)
                    {
                        returned.Merge(fileNotFound);
                    }
                    else
                    {
                        returned.Merge(fileAccessError);
                    }
                }
            }
            return returned;
        }

        /// <summary>
        /// Valide les destinataires et les emails
        /// </summary>
        /// <param name="message">le message à vérifier</param>
        /// <returns>le résultat métier</returns>
        public static BusinessResult ValidateReceiver(Message message)
        {
            BusinessResult returned = null;
            if (message == null)
            {
                returned = new BusinessResult();
                returned.AddWarning(BusinessErrorKinds.Message.MessageVoid, ResourceTypes.Framework, "Messaging.Common.NoControlWithoutMessage");
            }
            else
            {
                // Each pair of lists is checked once, and every call also checks its first list
                // for contact details and internal duplicates. Each list is the first list of
                // exactly one call, so every list is checked once.
                returned = ControlList(message.To, message.CarbonCopy);
                returned.Merge(ControlList(message.BlindCarbonCopy, message.To));
                returned.Merge(ControlList(message.CarbonCopy, message.BlindCarbonCopy));
            }
            return returned;
        }

        /// <summary>
        /// Valide une liste de destinataires.
        /// </summary>
        /// <param name="receivers">La liste à verifier</param>
        /// <returns>le résultat métier</returns>
        public static BusinessResult ValidateReceiver(ReceiverCollection receivers)
        {
            BusinessResult returned = null;
            if (receivers == null)
            {
                returned = new BusinessResult();
                returned.AddWarning(BusinessErrorKinds.Message.ReceiverVoid, ResourceTypes.Framework, "Messaging.Common.NoControlWithoutReceiverList");
            }
            else
            {
                // No second list is given, so only missing contacts and duplicates inside this one
                // list are reported.
                returned = ControlList(receivers);
            }
            return returned;
        }

        /// <summary>
        /// Valide un destinataire.
        /// </summary>
        /// <param name="receiver">le Destinataire</param>
        /// <returns>le résultat métier</returns>
        public static BusinessResult ValidateReceiver(Receiver receiver)
        {
            BusinessResult returned = null;
            if (receiver == null)
            {
                returned = new BusinessResult();
                returned.AddWarning(BusinessErrorKinds.Message.ReceiverVoid, ResourceTypes.Framework, "Messaging.Common.NoControlWithoutReceiver");
            }
            else
            {
                returned = Control(receiver);
            }
            return returned;
        }

        /// <summary>
        /// Valide un destinataire.
        /// </summary>
        /// <param name="receiver">Le destinataire à vérifier.</param>
        /// <returns>le résultat métier</returns>
        static BusinessResult Control(Receiver receiver)
        {
            return Control(receiver, null);
        }

        /// <summary>
        /// Valide un destinataire.
        /// </summary>
        /// <param name="receiver">Le destinataire à vérifier.</param>
        /// <param name="otherList">Le second list de destinataire pour compter les doublons</param>
        /// <returns>le résultat métier/returns>
        static BusinessResult Control(Receiver receiver, ReceiverCollection otherList)
        {
            BusinessResult returned = new BusinessResult();
            if (receiver == null)
            {
                returned.AddWarning(BusinessErrorKinds.Message.ReceiverVoid, ResourceTypes.Framework, "Messaging.Common.ReceiverVoidError");
                return returned;
            }
            // A receiver needs at least an e-mail or a mobile number; either one is enough.
            if (string.IsNullOrEmpty(receiver.EMail) && string.IsNullOrEmpty(receiver.MobileNumber))
            {
                returned.AddError(BusinessErrorKinds.Message.ReceiverWithoutContact, ResourceTypes.Framework, "Messaging.Common.ReceiverControlError", receiver.FirstName, receiver.LastName);
            }
            // Any single match in the other list counts as a duplicate.
            if (otherList != null && 0 < CountReceiver(otherList, receiver))
            {
                returned.AddError(BusinessErrorKinds.Message.ReceiverDuplicated, ResourceTypes.Framework, "Messaging.Common.ReceiverDuplicateError", receiver.FirstName, receiver.LastName);
            }
            return returned;

        }

        static BusinessResult ControlList(ReceiverCollection receiverList)
        {
            return ControlList(receiverList, null);
        }

        /// <summary>
        /// Valide les destinataires d'un liste.
        /// </summary>
        /// <param name="receiverList">La liste à vérifier</param>
        /// <param name="otherList">Une autre liste afin de compter les doublons</param>
        /// <returns>le résultat métier</returns>
        internal static BusinessResult ControlList(ReceiverCollection receiverList, ReceiverCollection otherList)
        {
            BusinessResult returned = new BusinessResult();
            if (receiverList == null)
            {
                returned.AddWarning(BusinessErrorKinds.Message.ReceiverVoid, ResourceTypes.Framework, "Messaging.Common.ReceiverVoidError");
                return returned;
            }
            else
            {
                foreach (Receiver item in receiverList)
                {
                    returned.Merge(Control(item, otherList));
                    // The receiver always matches itself, so more than one match means a
                    // duplicate. Every copy is reported; for example, two identical entries give
                    // two errors.
                    if (1 < CountReceiver(receiverList, item))
                    {
                        returned.AddError(BusinessErrorKinds.Message.ReceiverDuplicated, ResourceTypes.Framework, "Messaging.Common.ReceiverDuplicateError", item.FirstName, item.LastName);
                    }
                }
            }
            return returned;
        }

        /// <summary>
        /// Compte le nombre d'occurences d'un destinataire dans liste de destinataire
        /// </summary>
        /// <param name="receiverList">la liste de destinataire à explorer</param>
        /// <param name="receiver">le destinataire a identifier</param>
        /// <returns>le nombre d'occurences</returns>
        static int CountReceiver(ReceiverCollection receiverList, Receiver receiver)
        {
            if (receiverList == null || receiver == null)
            {
                return 0;
            }
            // Two receivers match if they share a non-empty e-mail or a non-empty mobile number,
            // ignoring case. Empty values never match, so two receivers with no contact details
            // are not duplicates.
            return receiverList.Count(item =>
                (!string.IsNullOrEmpty(item.EMail) && item.EMail.Equals(receiver.EMail, StringComparison.InvariantCultureIgnoreCase)) ||
                (!string.IsNullOrEmpty(item.MobileNumber) && item.MobileNumber.Equals(receiver.MobileNumber, StringComparison.InvariantCultureIgnoreCase)));
        }
    }
}
