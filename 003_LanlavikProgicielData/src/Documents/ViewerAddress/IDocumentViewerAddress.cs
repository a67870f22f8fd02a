/*
 * Internal contract supplying the document viewer's address as text.
 */
namespace Lanlavik.Progiciel.Data.Documents.ViewerAddress
{
    internal interface IDocumentViewerAddress
    {
        string Address { get; }
    }
}
