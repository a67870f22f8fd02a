/*
 * Holds one alert read from JSON: its text content, numeric id, type string and link, each under a
 * lowercase key.
 */
using Newtonsoft.Json;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class Alert
    {
        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
