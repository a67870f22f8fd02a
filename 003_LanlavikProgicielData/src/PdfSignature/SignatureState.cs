/*
 * Holds a signature process's id, a raw date string and its signer states, the last under the
 * capitalized JSON key "Signatories".
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class SignatureState
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("dataDate")]
        public string DataDate { get; set; }

        [JsonProperty("Signatories")]
        public Collection<SignatoryState> Signatories { get; set; }


        //Not web method
        [JsonIgnore]
        public System.DateTime? DataDateInDateTimeLocal => JeSignExpertProvider.TimeStampToDateTimeLocal(DataDate);
    }
}
