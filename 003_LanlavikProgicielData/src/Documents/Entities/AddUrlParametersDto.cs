/*
 * Holds the URL and display name used to add a link as a document.
 */
namespace Lanlavik.Progiciel.Data.Documents.Entities
{
    public class AddUrlParametersDto
    {
        public string Url { get; set; }
        public string DisplayName { get; set; }
    }
}
