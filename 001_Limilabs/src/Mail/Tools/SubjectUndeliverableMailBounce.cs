/*
 * Flags an email whose subject starts with 'Undeliverable Mail:' and which has a text body as a
 * failure. It reads the recipient and the reason from the first body header key that names an
 * address.
 */
using System.Text.RegularExpressions;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Infrastructure;

namespace Limilabs.Mail.Tools
{
    class SubjectUndeliverableMailBounce : IBounce
    {
        readonly Regex _r = new Regex(@"(?'code1'.+)\s+(?'code2'.+)\s+\<(?'email'.+@.+)\>.*");

        public BounceResult Examine(IMail email)
        {
            var result = new BounceResult();

            if (CaseInsensitive.StartsWith(email.Subject, "Undeliverable Mail:") && email.TextData != null)
            {
                result.IsDeliveryFailure = true;

                var list = HeaderList.Parse(email.Text);
                foreach (var key in list.AllKeys)
                {
                    var match=_r.Match(key);
                    if (match.Groups["email"].Success)
                    {
                        result.Recipient = match.Groups["email"].Value;
                        result.Reason = list.GetUnfoldedValue(key);
                        break;
                    }
                }
            }

            return result;
        }
    }
}
