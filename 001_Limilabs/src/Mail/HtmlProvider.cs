/*
 * Gives a message body as HTML. An HTML body is returned as is; otherwise the plain text is placed
 * inside a fixed XHTML page.
 */
using System.Net;
using Limilabs.Infrastructure;
using Limilabs.Mail.MIME;
using Limilabs.Mail.Templates;

namespace Limilabs.Mail
{
    class HtmlProvider
    {
        readonly IMail _mail;

        public HtmlProvider(IMail mail)
        {
            _mail = mail;
        }

        public string GetBodyAsHtml()
        {
            if (_mail.IsHtml)
                return _mail.Html;

            const string template = 
@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
    <head>
        <meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8"" />
        <title>[Subject]</title>
	</head>
    <body>
    [Body]
    </body>
</html>";
            // Subject and text are HTML-encoded before they are handed to the template. Each
            // line-break style (CRLF, lone CR, lone LF) becomes <br />, and CRLF is replaced first
            // so it yields one break, not two.
            string html = Template
                .Create(template)
                .DataFrom(new
                {
                    Subject = WebUtility.HtmlEncode(_mail.Subject),
                    Body = WebUtility.HtmlEncode(_mail.Text)
                        .Replace("\r\n", "<br />")
                        .Replace("\r", "<br />")
                        .Replace("\n", "<br />")
                })
                .Render();
            return html;
        }
    }
}
