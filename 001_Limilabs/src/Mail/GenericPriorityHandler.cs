/*
 * Reduces a message's three priority signals to one GenericPriority. Priority is checked first,
 * then Importance, then XPriority, and the first one that signals High or Low wins.
 */
using Limilabs.Mail.Headers;

namespace Limilabs.Mail
{
    class GenericPriorityHandler
    {
        readonly MailMessage _mail;

        public GenericPriorityHandler(MailMessage mail)
        {
            _mail = mail;
        }

        public GenericPriority GetGenericPriority()
        {
            if (_mail.Priority == MimePriority.Urgent)
                return GenericPriority.High;

            if (_mail.Priority == MimePriority.NonUrgent)
                return GenericPriority.Low;

            if (_mail.Importance == MimeImportance.High)
                return GenericPriority.High;

            if (_mail.Importance == MimeImportance.Low)
                return GenericPriority.Low;

            // Only the extreme X-Priority values 1 and 5 count; for example, 3 falls through to
            // Normal.
            if (_mail.XPriority == 1)
                return GenericPriority.High;

            if (_mail.XPriority == 5)
                return GenericPriority.Low;

            return GenericPriority.Normal;
        }
    }
}
