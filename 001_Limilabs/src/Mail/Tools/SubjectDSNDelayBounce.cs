/*
 * Flags a 'Delivery Status Notification (Delay)' email with a text body as a failure. The
 * recipient is the first line containing '@' among those read up to the original-message marker.
 */
using System.Text.RegularExpressions;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.Tools
{
    class SubjectDSNDelayBounce : IBounce
    {
        readonly Regex _emailRegex = new Regex(@"\s*(?'email'.+@.+)");

        public BounceResult Examine(IMail email)
        {
            var result = new BounceResult();

            if (CaseInsensitive.AreEqual(email.Subject, "Delivery Status Notification (Delay)") && email.TextData != null)
            {
                result.IsDeliveryFailure = true;

                var text = new Text(email.Text);
                var block = text.ReadLinesUntil("   ----- Original message -----");
                foreach (var line in block)
                {
                    var match = _emailRegex.Match(line);
                    if (match.Groups["email"].Success)
                    {
                        result.Recipient = match.Groups["email"].Value;
                        break;
                    }
                }
            }

            return result;
        }
    }
}
