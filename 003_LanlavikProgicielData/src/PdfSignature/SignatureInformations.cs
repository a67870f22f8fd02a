/*
 * Places one signature by page, X and Y position, and order.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class SignatureInformations
    {
        /// <summary>
        /// DefaultValue does not set the property, so Page is 0 on a new object; only Order starts
        /// at -1, through its initializer.
        /// </summary>
        [JsonProperty("page")]
        [DefaultValue(-1)]
        public int Page { get; set; }

        [JsonProperty("positionX")]
        public int PositionX { get; set; }

        [JsonProperty("positionY")]
        public int PositionY { get; set; }

        [JsonProperty("order")]
        [DefaultValue(-1)]
        public int Order { get; set; } = -1;
    }
}
