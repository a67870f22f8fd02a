using System;
namespace Limilabs.Mail.Headers
{
    /// <summary>
    /// Content-Type: multipart/report; report-type=delivery-status; 
    /// http://www.ietf.org/rfc/rfc3462.txt
    /// </summary>
    [Serializable]
    public class MimeReportType : BasicConstant
    {
        /// <summary>
        /// The constructor is internal, so callers use the shared static instances below instead of
        /// creating new ones.
        /// </summary>
        internal MimeReportType(string name) : base(name)
        {
        }

        /// <summary>
        /// A message/delivery-status body part always follows the human-readable part in a "multipart/report".
        /// </summary>
        public static MimeReportType DeliveryStatus = new MimeReportType("delivery-status");

        /// <summary>
        /// A message/disposition-notification as the second body part of a "multipart/report". 
        /// </summary>
        public static MimeReportType DispositionNotification = new MimeReportType("disposition-notification");
    }
}
