/*
 * Holds per-office permission flags, keyed by OfficeId, with no JSON attributes, so the property
 * names serve as keys.
 */
namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class Right
    {
        public string OfficeId { get; set; }
        public bool SealingTransaction { get; set; }
        public bool Signatory { get; set; }
        public bool SignatureTransaction { get; set; }
    }
}
