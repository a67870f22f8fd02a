/*
 * Wraps a list of Transaction id and URL pairs under the JSON key "transactions".
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class TransactionsPending
    {
        [JsonProperty("transactions")]
        public Collection<Transaction> Transactions { get; set; }
    }
}
