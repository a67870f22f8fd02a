/*
 * Pairs a document order with its DocumentSignatureStatus; StringEnumConverter maps that status to
 * and from the enum member's name, not a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class DocumentState
    {
        [JsonProperty("order")]
        public int Order { get; set; }

        [JsonProperty("state"), JsonConverter(typeof(StringEnumConverter))]
        public DocumentSignatureStatus State { get; set; }
    }
}
