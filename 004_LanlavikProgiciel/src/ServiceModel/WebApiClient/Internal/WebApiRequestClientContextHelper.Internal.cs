/*
 * Builds a one-entry header map whose "clientContext" value is a newly constructed ClientContext
 * serialized to JSON with Json.NET, in a new dictionary on each call.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanlavik.Progiciel.ServiceModel.WebApiClient.Internal
{
	internal static class WebApiRequestClientContextHelper
	{
        internal static Dictionary<string,string> CreateClientContextHeader()
        {
            Dictionary<string, string> headerList = new Dictionary<string, string>();
            ClientContext context = new ClientContext();
            headerList.Add("clientContext", JsonConvert.SerializeObject(context));
            return headerList;
        } 
    }
}
