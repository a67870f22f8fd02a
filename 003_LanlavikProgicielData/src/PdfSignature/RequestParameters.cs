using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    /// <summary>
    /// Settings sent when requesting a transaction; JSON names are fixed by the JsonProperty
    /// attributes.
    /// </summary>
    public class RequestParameters
    {
        [JsonProperty("object")]
        public string Object { get; set; }

        /// <summary>
        /// DefaultValue attributes in this class only inform the serializer and never set a
        /// property, so an unset Notification stays null.
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// <para>Email notification, possible values : NONE / FINAL</para>
        /// <para>/!\ required = false /!\</para>.
        /// </summary>
        [JsonProperty("notification")]
        [DefaultValue("NONE")]
        public string Notification { get; set; }

        /// <summary>
        /// <para>Confidentiality of the process, possible values : PUBLIC / PRIVATE.</para>
        /// <para>/!\ required = false /!\</para>
        /// </summary>
        [JsonProperty("confidentiality")]
        public string Confidentiality { get; set; }

        /// <summary>
        /// <para>Locked the process after this transaction, possible values : TRUE/FALSE</para>
        /// <para>A locked process cannot receive other transactions.</para>
        /// <para>Inviting the same signers again (not yet processed) will regenerate the links and emails.</para>
        /// <para>/!\ required = false /!\</para>
        /// </summary>
        [JsonProperty("locked")]
        [DefaultValue("True")]
        public string Locked { get; set; }

        /// <summary>
        /// <para>We pass it this parameter if we want to follow the process.</para>
        /// <para>/!\ required = false /!\</para>
        /// </summary>
        [JsonProperty("subscription")]
        public string Subscription { get; set; }

        /// <summary>
        /// <para>Define the invitation mode for this transaction, possible values : SEQUENTIAL/SIMULTANEOUS.</para>
        /// <para>/!\ required = false /!\</para>
        /// </summary>
        [JsonProperty("invitationMode"), JsonConverter(typeof(StringEnumConverter))]
        [DefaultValue(TransactionInvitationMode.Sequential)]
        public TransactionInvitationMode InvitationMode { get; set; }
    }
}
