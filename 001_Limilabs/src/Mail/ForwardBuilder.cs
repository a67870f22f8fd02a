using Limilabs.Infrastructure;
using Limilabs.Mail.Headers;
using MailBox=Limilabs.Mail.Headers.MailBox;

namespace Limilabs.Mail {
    /// <summary>
    /// Forwards existing email.
    /// </summary>
    public class ForwardBuilder {
        readonly ReplyBuilder _builder;

        /// <summary>
        /// <para>
        /// Format of the text, while forwarding text email.
        /// You can use following tags:
        /// 
        /// [Date] - original date
        /// [Original.From] - original from
        /// [Original.To] - original to
        /// [Original.Cc] - original cc
        /// [Original.Subject] - original subject
        /// [Original.MessageId] - original message id
        /// [Original.Text] - original text body
        /// [Original.Html] - original html body, converted using HtmlToText class
        /// [Original.Time] - original full date and time in local zone
        /// [Original.Text.Quoted] - quoted text body
        /// [Original.Html.Quoted] - quoted html body
        /// [Original.Text.Outlook] - quoted text body using Outlook-style header
        /// [Original.Html.Outlook] - quoted html body using Outlook-style header
        /// </para>
        /// Defaults to:
        /// <example>
        /// <code lang="none">
        /// ---------- Forwarded message ----------
        /// From: [Original.From]
        /// To: [Original.To]
        /// Cc: [Original.Cc]
        /// Sent: [Original.Time]
        /// Subject: [Original.Subject]
        ///
        /// [Original.Text]
        /// </code>
        /// </example>
        /// </summary>
        /// <value>The text reply template.</value>
        public string TextReplyTemplate {
            get { return _builder.TextReplyTemplate; }
            set { _builder.TextReplyTemplate = value; }
        }

        /// <summary>
        /// <para>
        /// Format of the html, while forwarding html email.
        /// You can use following tags:
        /// 
        /// [Date] - original date
        /// [Original.From] - original from
        /// [Original.To] - original to
        /// [Original.Cc] - original cc
        /// [Original.Time] - original full date and time in local zone
        /// [Original.Subject] - original subject
        /// [Original.MessageId] - original message id
        /// [Original.Text] - original text body
        /// [Original.Html] - original html body
        /// [Original.Html.From] - original email from
        /// [Original.Html.To] - original email to
        /// [Original.Html.Cc] - original email cc
        /// [Original.Html.Subject] - original subject (HtmlEncoded)
        /// [Original.Text.Quoted] - quoted text body
        /// [Original.Html.Quoted] - quoted html body
        /// [Original.Text.Outlook] - quoted text body using Outlook-style header
        /// [Original.Html.Outlook] - quoted html body using Outlook-style header
        /// </para>
        /// Defaults to:
        /// <example>
        /// <code lang="none">
        /// ---------- Forwarded message ----------
        /// From: [Original.From]
        /// To: [Original.To]
        /// Cc: [Original.Cc]
        /// Sent: [Original.Time]
        /// Subject: [Original.Subject]
        ///
        /// [Original.Html]
        /// </code>
        /// </example>
        /// </summary>
        /// <value>The text reply template.</value>
        public string HtmlReplyTemplate {
            get { return _builder.HtmlReplyTemplate; }
            set { _builder.HtmlReplyTemplate = value; }
        }

        /// <summary>
        /// <para>
        /// Format of the subject, while forwarding email.
        /// You can use following tags:
        ///
        /// [Date] - original date
        /// [Original.From] - original from
        /// [Original.To] - original to
        /// [Original.Cc] - original cc
        /// [Original.Time] - original full date and time in local zone
        /// [Original.Subject] - original subject
        /// [Original.MessageId] - original message id
        /// [Original.Text] - original text body
        /// [Original.Html] - original html body
        /// [Original.Html.From] - original email from
        /// [Original.Html.To] - original email to
        /// [Original.Html.Cc] - original email cc
        /// [Original.Html.Subject] - original subject (HtmlEncoded)
        /// [Original.Text.Quoted] - quoted text body
        /// [Original.Html.Quoted] - quoted html body
        /// [Original.Text.Outlook] - quoted text body using Outlook-style header
        /// [Original.Html.Outlook] - quoted html body using Outlook-style header
        /// </para>
        /// Defaults to:
        /// <example>
        /// <code lang="none">
        /// Fwd: [Original.Subject]
        /// </code>
        /// </example>
        /// </summary>
        /// <value>The text reply template.</value>
        public string SubjectReplyTemplate {
            get { return _builder.SubjectReplyTemplate; }
            set { _builder.SubjectReplyTemplate = value; }
        }

        /// <summary>
        /// Determines whether attachments from original message are added to reply.
        /// </summary>
        public bool IncludeAttachments {
            get { return _builder.IncludeAttachments; }
            set { _builder.IncludeAttachments = value; }
        }

        /// <summary>
        /// By default, if you use GetHtml(), TextReplyTemplate will be used as a Html Template.
        /// By setting this property you can specify your own html snippets (with original email tags).
        /// </summary>
        public string Text {
            get { return _builder.Text; }
            set { _builder.Text = value; }
        }

        /// <summary>
        /// By default, if you use GetText(), HtmlReplyTemplate will be used as a Text Template.
        /// By setting this property you can specify your own text snippets (with original email tags).
        /// </summary> 
        public string Html {
            get { return _builder.Html; }
            set { _builder.Html = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ForwardBuilder( IMail email ) {
            _builder = new ReplyBuilder( email );
            // Forwarding reuses the reply machinery, with only the subject template and attachment
            // default changed. Both are set after the ReplyBuilder is created, so they override
            // its defaults.
            SubjectReplyTemplate = "Fwd: [Original.Subject]";
            // Attachments are included by default; set IncludeAttachments to false to forward the
            // body only.
            IncludeAttachments = true;
        }

        /// <summary>
        /// Creates a new reply builder as a MailBuilder object.
        /// </summary>
        /// <returns></returns>
        public MailBuilder Forward( MailBox from ) {
            // The returned builder is produced by ReplyBuilder from the current template and
            // attachment settings.
            return _builder.CreateBuilder( from );
        }

        /// <summary>
        /// Creates a new reply builder as a MailBuilder object.
        /// </summary>
        /// <returns></returns>
        public MailBuilder Forward( string fromAddress ) {
            // fromAddress is wrapped in a MailBox unchanged; no validation is done here.
            return _builder.CreateBuilder( new MailBox( fromAddress ) );
        }
    }
}
