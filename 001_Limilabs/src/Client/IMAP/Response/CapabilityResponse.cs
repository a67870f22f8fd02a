/*
 * Reads the "* CAPABILITY" line of a reply and splits it on spaces into capability names. GetList
 * returns null when no such line exists, and Process then leaves the container untouched.
 */
using System.Collections.Generic;

namespace Limilabs.Client.IMAP.Response
{
  class CapabilityResponse : ResponseBase
  {
    public CapabilityResponse(ImapResponse response) : base(response, "* CAPABILITY ")
    {
    }

    public List<string> GetList()
    {
      string capa = GetResponseLine();

      if (capa == null)
        return null;

      return new List<string>(capa.Split(' '));
    }


    public void Process(ImapCapabilityContainer container)
    {
      List<string> list = GetList();
      if (list != null)
        container.Update(list);
    }
  }
}
