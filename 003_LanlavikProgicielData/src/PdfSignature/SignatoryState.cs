/*
 * Extends Signatory with a status, sent as an enum name, and a raw date string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class SignatoryState : Signatory
    {
        [JsonProperty("status"), JsonConverter(typeof(StringEnumConverter))]
        public SignatorySignatureStatus Status { get; set; }

        [JsonProperty("statusDate")]
        public string StatusDate { get; set; }


        //Not web method
        [JsonIgnore]
        public System.DateTime? StatusDateInDateTimeLocal => JeSignExpertProvider.TimeStampToDateTimeLocal(StatusDate);
    }
}
