/*
 * Decides whether an email is a delivery failure by running a fixed chain of IBounce examiners in
 * order. It returns the first result that reports a failure, or an empty BounceResult when none
 * does.
 */
using System.Collections.Generic;

namespace Limilabs.Mail.Tools
{
    /// <summary>
    /// Examine emails for delivery failures.
    /// </summary>
    public class Bounce
    {
        /// <summary>
        /// Order matters because the first examiner to report a failure wins, so the MIME report
        /// check runs before the subject-line checks.
        /// </summary>
        readonly List<IBounce> _list = new List<IBounce> {
            new MimeReportBounce(),
            new XFailedRecipientsBounce(),
            new SubjectDSNFailureBounce(),
            new SubjectDSNDelayBounce(),
            new SubjectDeliveryFailureBounce(),
            new SubjectFailureNoticeBounce(),
            new SubjectUndeliverableMailBounce(),
            new SubjectWarningMessageNotDeliveredBounce()
        };

        /// <summary>
        /// Examines the specified email.
        /// </summary>
        /// <param name="email">The email.</param>
        public BounceResult Examine(IMail email)
        {
            foreach (var bounce in _list)
            {
                BounceResult result = bounce.Examine(email);
                if (result.IsDeliveryFailure)
                    return result;
            }
            return new BounceResult(); //not delivery failure
        }
    }
}
