/*
 * Flags a 'Delivery Failure' email with a text body as a failure and takes the recipient from its
 * 'Failed Recipient' line.
 */
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Infrastructure;

namespace Limilabs.Mail.Tools
{
    class SubjectDeliveryFailureBounce : IBounce
    {
        public BounceResult Examine(IMail email)
        {
            var result = new BounceResult();

            if (CaseInsensitive.AreEqual(email.Subject, "Delivery Failure") && email.TextData != null)
            {
                result.IsDeliveryFailure = true;
                var text = new Text(email.Text);
                var block = text.ReadLinesUntil("   -- The header ");
                // The lines read up to the quoted-header marker are parsed as headers, so the
                // recipient can be looked up by name.
                var list = HeaderList.Parse(block);
                result.Recipient = list.GetUnfoldedValue("Failed Recipient");
            }

            return result;
        }
    }
}
