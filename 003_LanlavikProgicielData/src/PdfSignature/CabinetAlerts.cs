/*
 * Wraps the list of Alert objects found under the JSON key "alerts".
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class CabinetAlerts
    {
        [JsonProperty("alerts")]
        public Collection<Alert> Alerts { get; set; }
    }
}
