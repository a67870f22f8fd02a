/*
 * Chooses between two plain-text parts. A part whose Content-Type carries x-avg=cert loses, with
 * the second part checked first, so if both carry it the first wins. Otherwise StringComparer
 * decides.
 */
using Limilabs.Infrastructure;
using Limilabs.Mail.MIME;

namespace Limilabs.Mail
{
    internal class PlainTextComparer
    {
        public bool IsFirstBetter(MimeText first, MimeText second)
        {
            if (IsAvgCertification(second))
                return true;

            if (IsAvgCertification(first))
                return false;

            return new StringComparer().HasFirstMoreInformation(first.Text, second.Text);
        }

        private static bool IsAvgCertification(MimeText mime)
        {
            return mime.ContentTypeHeader["x-avg"] == "cert";
        }
    }
}
