/*
 * Entry points that start a fluent mail from a plain-text or HTML body, each on a fresh
 * MailBuilder.
 */
namespace Limilabs.Mail.Fluent {
    public static class Mail {

        public static IFluentMail Text (string text) =>
            new FluentMail(new MailBuilder()).Text(text);

        public static IFluentMail Html (string html) =>
            new FluentMail(new MailBuilder()).Html(html);
    }
}
