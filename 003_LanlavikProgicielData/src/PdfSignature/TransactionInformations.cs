/*
 * Bundles a transaction id with its sent details, the documents to sign and the signers.
 */
using System.Collections.Generic;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class TransactionInformations
    {
        public string TransactionId { get; set; }
        public TransactionSentDetail TransactionDetail { get; set; }
        public List<Document> Documents { get; set; }
        public List<Signatory> Signatories { get; set; }
    }
}
