namespace Lanlavik.Data.PdfSignature
{
    /// <summary>
    /// Interface représentant le fournisseurs de données pour signature pdf.
    /// </summary>
    public interface IPdfSignatureDataProvider
    {
        /// <summary>
        /// clé de sécurité
        /// </summary>
        string Secret { get; }

        /// <summary>
        /// Url de l'éditeur
        /// </summary>
        string Url { get; }

        /// <summary>
        /// label openEditor
        /// </summary>
        string EditorShortcut { get; }
    }
}
