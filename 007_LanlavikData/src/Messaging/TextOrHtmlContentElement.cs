namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Element pouvant contenir du texte et/ou des balises Html.
    /// </summary>
    public class TextOrHtmlContentElement
    {
        /// <summary>
        /// Gets or sets the content text.
        /// </summary>
        public string ContentText { get; set; }
        /// <summary>
        /// Gets or sets the content Html.
        /// </summary>
        public string ContentHtml { get; set; }
    }
}
