/*
 * Holds a sent transaction's status, details, link and an optional numeric expiration time.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class TransactionSentDetail
    {
        public string Status { get; set; }

        public string Details { get; set; }

        public long? ExpirationDate { get; set; }

        public string Url { get; set; }

        //Not web method
        [JsonIgnore]
        public System.DateTime? ExpirationDateInDateTimeLocal  => ExpirationDate.HasValue ? JeSignExpertProvider.TimeStampToDateTimeLocal(ExpirationDate.Value) : (System.DateTime?)null;
    }
}
