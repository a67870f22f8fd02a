/*
 * Describes a signer as the JSON serializer sees it, including a phone under "phone" and an
 * integer rank; SignatoryState extends it with status data.
 */
using Newtonsoft.Json;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class Signatory
    {
        [JsonProperty("firstname")]
        public string Firstname { get; set; }

        [JsonProperty("lastname")]
        public string Lastname { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("rank")]
        public int Rank { get; set; }
    }
}
