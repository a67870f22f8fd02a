/*
 * Turns mail addresses into spam-filter keywords. A mailbox yields its address, display name and
 * domain; a group yields its name followed by its members' keywords. The public overloads take one
 * mailbox or a list of mailboxes or addresses, and the private overloads choose between mailbox
 * and group. Null entries add nothing, and the result keeps duplicates.
 */
using System;
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;

namespace Limilabs.Mail.Tools.Spam
{
    /// <summary>
    /// Extracts keywords from email message.
    /// </summary>
    /// <remarks>http://spambayes.sourceforge.net/papers/nesdis2002.pdf</remarks>    
    internal class AddressKeywordExtractor
    {
        public List<string> KeywordsFrom(MailBox mailbox)
        {
            var result = new List<string>();

            // A null mailbox gives an empty list, so a null entry inside a list is skipped instead
            // of failing.
            if (mailbox == null)
                return result;

            if (!String.IsNullOrEmpty(mailbox.Address))
                result.Add(mailbox.Address);

            if (!String.IsNullOrEmpty(mailbox.Name))
                result.Add(mailbox.Name);

            // Only a null domain is skipped; an empty string from GetDomain would still be added.
            var domain = mailbox.GetDomain();
            if (domain != null)
                result.Add(domain);

            return result;
        }

        private List<string> KeywordsFrom(MailGroup group)
        {
            var result = new List<string>();

            if (group == null)
                return result;

            if (!String.IsNullOrEmpty(group.Name))
                result.Add(group.Name);

            // Each member's keywords follow the group name in member order.
            foreach (var mailAddress in group.Addresses)
            {
                result.AddRange(KeywordsFrom(mailAddress));
            }

            return result;
        }

        private List<string> KeywordsFrom(MailAddress address)
        {
            var result = new List<string>();

            if (address == null)
                return result;

            // Any address that is not a MailBox is cast to MailGroup, so another subtype would
            // throw an InvalidCastException here.
            if (address is MailBox)
                result.AddRange(KeywordsFrom((MailBox) address));
            else
                result.AddRange(KeywordsFrom((MailGroup)address));

            return result;
        }



        public List<string> KeywordsFrom(IList<MailBox> list)
        {
            var result = new List<string>();

            // The list itself must not be null, because foreach would throw; null elements are
            // handled by the single-mailbox overload.
            foreach (var mailbox in list)
            {
                result.AddRange(KeywordsFrom(mailbox));
            }

            return result;
        }

        public List<string> KeywordsFrom(IList<MailAddress> list)
        {
            var result = new List<string>();

            foreach (var mailAddress in list)
            {
                result.AddRange(KeywordsFrom(mailAddress));
            }

            return result;
        }
    }
}
