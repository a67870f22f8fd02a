/*
 * Supplies the base address of the document platform as text.
 */
namespace Lanlavik.Progiciel.Data.Documents.PlatformAddress
{
    interface IDocumentPlatformAddress
    {
        string Address { get; }
    }
}
