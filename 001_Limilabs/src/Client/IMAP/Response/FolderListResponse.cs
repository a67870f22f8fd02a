/*
 * Parses each line of an IMAP server reply into a FolderInfo and returns them as a sorted list.
 */
using Limilabs.Client.IMAP.Response;

namespace Limilabs.Client.IMAP.Response {
    using System.Collections.Generic;

    class FolderListResponse : ResponseBase {
        public FolderListResponse(ImapResponse response, string command) : base(response, command) { }

        public List<FolderInfo> GetList() {
            List<FolderInfo> folders =
                GetResponseLines().ConvertAll(
                    line => FolderInfo.Parse(line));
            // List.Sort is unstable, so entries that compare equal may not keep the server's
            // order.
            folders.Sort();
            return folders;
        }
    }
}
