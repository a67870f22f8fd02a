/*
 * Wraps the TransactionState list found under the JSON key "transactions".
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class TransactionStates
    {
        [JsonProperty("transactions")]
        public Collection<TransactionState> Transactions { get; set; }
    }
}
