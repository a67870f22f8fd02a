/*
 * Holds a transaction's id and URL, listed inside TransactionsPending.
 */
namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class Transaction
    {
        public string Id { get; set; }
        public string URL { get; set; }
    }
}
