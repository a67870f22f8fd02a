/*
 * Flags a 'failure notice' email with a text body as a failure. The recipient is taken from the
 * first angle-bracketed line before the copied message.
 */
using Limilabs.Infrastructure;

namespace Limilabs.Mail.Tools
{
    class SubjectFailureNoticeBounce : IBounce
    {
        public BounceResult Examine(IMail email)
        {
            var result = new BounceResult();

            if (CaseInsensitive.AreEqual(email.Subject, "failure notice") && email.TextData != null)
            {
                result.IsDeliveryFailure = true;

                var text = new Text(email.Text);
                var block = text.ReadLinesUntil("--- Below this line is a copy of the message.");

                foreach (var line in block)
                {
                    if (line.StartsWith("<"))
                    {
                        int endIndex = line.IndexOf(">");
                        if (endIndex < 0)
                            continue;
                        result.Recipient = line.Substring(1, endIndex - 1);
                        break;
                    }
                }
            }

            return result;
        }
    }
}
