/*
 * Holds a user's identity, token, expiration time and per-office Rights.
 */
using System.Collections.ObjectModel;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class User
    {
        public string Email { get; set; }
        /// <summary>
        /// Not nullable, so ExpirationDateInDateTimeLocal always passes a value to the converter,
        /// which is 0 when it was never set.
        /// </summary>
        public long ExpirationDate { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Token { get; set; }


        //Not web method
        public System.DateTime? ExpirationDateInDateTimeLocal => JeSignExpertProvider.TimeStampToDateTimeLocal(ExpirationDate);
        public Collection<Right> Rights { get; set; }
    }
}
