/*
 * Builds one MessageFlags per fetched message from a FETCH FLAGS reply, keyed by each fetch line's
 * message number and parsed from its text.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP.Response
{
  class FlagsResponse : FetchResponseBase
  {
    public FlagsResponse(ImapResponse response) : base(response)
    {
    }

    public List<MessageFlags> GetFlags()
    {
      var result = new List<MessageFlags>();

      foreach (KeyValuePair<long, StringPart> line in GetFetchLines())
      {
        var messageFlags = new MessageFlags(line.Key);
        messageFlags.Parse((string)line.Value);

        result.Add(messageFlags);
      }

      return result;
    }
  }
}
