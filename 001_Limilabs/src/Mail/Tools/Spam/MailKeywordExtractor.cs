/*
 * Builds the keyword list a spam filter learns from and examines. It includes the words of the
 * body, taken from the HTML-derived text or the plain text, whichever StringComparer rates richer.
 * It adds subject words, address keywords for each address header, the Message-ID domain, the root
 * content type and charset, and the words of every other header. Non-body keywords carry their
 * header name as a prefix, so the same word in different headers is a different keyword.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;

namespace Limilabs.Mail.Tools.Spam
{
    /// <summary>
    /// Extracts keywords from email message.
    /// </summary>
    internal class MailKeywordExtractor
    {
        readonly KeywordExtractor _keywords = new KeywordExtractor();
        readonly AddressKeywordExtractor _address = new AddressKeywordExtractor();

        public List<string> KeywordsFrom(IMail mail)
        {
            var result = new List<string>();

            var textFromHtml = mail.GetTextFromHtml();
            // The HTML-derived text is used only when it holds more information than Text; on a
            // tie, Text is used.
            if(new StringComparer().HasFirstMoreInformation(textFromHtml, mail.Text))
                result.AddRange(KeywordsFrom(textFromHtml));
            else
                result.AddRange(KeywordsFrom(mail.Text));

            result.AddRange(KeywordsFrom(mail.Subject).ConvertAll(x => "subject: " + x));
            result.AddRange(_address.KeywordsFrom(mail.From).ConvertAll(x => "from: " + x));
            result.AddRange(_address.KeywordsFrom(mail.To).ConvertAll(x => "to: " + x));
            result.AddRange(_address.KeywordsFrom(mail.Cc).ConvertAll(x => "cc: " + x));
            result.AddRange(_address.KeywordsFrom(mail.ReplyTo).ConvertAll(x => "reply-to: " + x));

            // Sender is only used when the raw sender header is present and non-empty.
            if(!string.IsNullOrEmpty(mail.Headers["sender"]))
                result.AddRange(_address.KeywordsFrom(mail.Sender).ConvertAll(x => "sender: " + x));
            
            result.AddRange(KeywordsFromID(mail.MessageID));
            result.AddRange(KeywordsFrom(mail.Document.Root.ContentTypeHeader));

            // Headers already covered above are removed so their words are not added again under a
            // generic prefix.
            var remaining = mail.Headers.AllKeys;
            remaining.Remove("subject");
            remaining.Remove("from");
            remaining.Remove("to");
            remaining.Remove("cc");
            remaining.Remove("reply-to");
            remaining.Remove("sender");
            remaining.Remove("message-id");
            remaining.Remove("content-type");

            foreach (var key in remaining)
            {
                foreach (var word in _keywords.Extract(mail.Headers[key]))
                {
                    // For example, a header whose value is "Foo Bar" yields key + ": Foo" and key
                    // + ": Bar".
                    result.Add(key + ": " + word);
                }
            }

            return result;
        }

        private IEnumerable<string> KeywordsFrom(IContentTypeHeader header)
        {
            var result = new List<string>();

            if (header == null)
                return result;

            if (header.Value != null)
                result.Add("content-type: " + header.Value);

            // The charset shares the "content-type: " prefix with the media type, giving, for
            // example, "content-type: text/plain" and "content-type: utf-8".
            if (header["charset"] != null)
                result.Add("content-type: " + header["charset"]);

            return result;
        }

        private IEnumerable<string> KeywordsFromID(string id)
        {
            var result = new List<string>();

            if (id == null)
                return result;

            // The ID is treated as a mailbox without validation so that only its domain is kept.
            // No keyword is added when GetDomain returns null or an empty string.
            var domain = MailBox.CreateWithoutValidation(id, null).GetDomain();
            if (!string.IsNullOrEmpty(domain))
                result.Add("message-id: " + domain);

            return result;
        }

        private List<string> KeywordsFrom(string s)
        {
            return _keywords.Extract(s);
        }
    }
}
