namespace Lanlavik.Progiciel.Data.PdfSignature
{
    /// <summary>
    /// An office of the e-signature service; user rights refer to it by Id.
    /// </summary>
    public class Office
    {
        public string Id { get; set; }
    }
}
