/*
 * Describes one transaction's state from JSON: main files and attachments as DocumentState
 * entries, confidentiality values, a raw date, label, lock flag, message and overall status.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.ObjectModel;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class TransactionState
    {
        [JsonProperty("attachments")]
        public Collection<DocumentState> Attachments { get; set; }

        [JsonProperty("confidentiality")]
        public string[] Confidentiality { get; set; }

        [JsonProperty("dataDate")]
        public string DataDate { get; set; }

        [JsonProperty("files")]
        public Collection<DocumentState> Files { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("locked")]
        public bool Locked { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// This attribute pair applies to State below despite the blank lines, so the status maps
        /// to and from its enum member name.
        /// </summary>
        [JsonProperty("state"), JsonConverter(typeof(StringEnumConverter))]


        public TransactionStatus State { get; set; }
        //Not web method
        [JsonIgnore]
        public System.DateTime? DataDateInDateTimeLocal => JeSignExpertProvider.TimeStampToDateTimeLocal(DataDate);
    }
}
