/*
 * Turns a FETCH BODYSTRUCTURE reply into one BodyStructure per fetched message, using each fetch
 * line's key as the message number and parsing its text.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP.Response
{
  class BodyStructureResponse : FetchResponseBase
  {
    public BodyStructureResponse(ImapResponse response) : base(response)
    {
    }

    public List<BodyStructure> GetBodyStructures()
    {
      var result = new List<BodyStructure>();
      
      foreach (KeyValuePair<long, StringPart> line in GetFetchLines())
      {
        var pes = new BodyStructure(line.Key).Parse((string)line.Value);
        result.Add(pes);
      }

      return result;
    }
  }
}
