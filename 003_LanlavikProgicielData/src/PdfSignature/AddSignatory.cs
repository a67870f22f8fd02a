/*
 * Carries one signer's name, email and mobile as JSON under lowercase keys, plus an Order value
 * kept out of the JSON.
 */
using Newtonsoft.Json;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class AddSignatory
    {
        [JsonProperty("firstname")]
        public string Firstname { get; set; }

        [JsonProperty("lastname")]
        public string Lastname { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonIgnore]
        public int Order { get; set; }
    }
}
