/*
 * Holds a member's first name, last name and email; the name keys are camelCase, unlike the
 * lowercase keys in AddSignatory.
 */
using Newtonsoft.Json;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class CabinetMember
    {
        [JsonProperty("firstName")]
        public string Firstname { get; set; }

        [JsonProperty("lastName")]
        public string Lastname { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
