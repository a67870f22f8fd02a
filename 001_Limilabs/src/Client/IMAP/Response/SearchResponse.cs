/*
 * Reads the numbers of an untagged SEARCH reply through NumberListResponse and returns them sorted
 * ascending, whatever order the server sent them in.
 */
using System.Collections.Generic;

// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP.Response
// ReSharper restore CheckNamespace
{
    class SearchResponse : NumberListResponse
    {
        public SearchResponse(ImapResponse response)
            : base(response, "* SEARCH ")
        {
        }

        public override List<long> GetList()
        {
            List<long> values = base.GetList();
            values.Sort();

            return values;
        }
    }
}
