/*
 * Plain data holder for a reply template: subject, text and HTML bodies, their quoted forms, and
 * the message being answered.
 */
using System.Reflection;

namespace Limilabs.Mail
{
    [Obfuscation(Feature = "Apply to member * when property: renaming", Exclude = true)]
    internal class ReplyTemplateData
    {
        public string Subject { get; set; }
        public string Text { get; set; }
        public string Html { get; set; }
        public string QuoteText { get; set; }
        public string QuoteHtml { get; set; }
        public IMail Original { get; set; }
    }
}
