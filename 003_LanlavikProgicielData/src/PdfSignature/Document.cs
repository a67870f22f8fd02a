/*
 * Describes one file to sign: its name (serialized as "name", not "filename"), its order and the
 * SignatureInformations placing each signature.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class Document
    {
        [JsonProperty("name")]
        public string Filename { get; set; }

        [JsonProperty("order")]
        public int Order { get; set; }

        [JsonProperty("signatures")]
        public List<SignatureInformations> Signatures { get; set; }
    }
}
