// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP.Response
// ReSharper restore CheckNamespace
{
    class ListResponse : FolderListResponse
    {
        /// <summary>
        /// Parses lines that carry the "* LIST " prefix.
        /// </summary>
        public ListResponse(ImapResponse response)
            : base(response, "* LIST ")
        {
        }
    }
}
