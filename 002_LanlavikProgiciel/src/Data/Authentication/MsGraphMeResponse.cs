/*
 * Parses a JSON object string and keeps only its userPrincipalName property, converted to a
 * string, in a new instance; the input goes through Lanlavik.Requires.NotNull before parsing.
 */
using Newtonsoft.Json.Linq;

namespace Lanlavik.Progiciel.Data.Authentication
{
    internal class MsGraphMeResponse
    {
        internal static MsGraphMeResponse DeserializeObject(string json)
        {
            Lanlavik.Requires.NotNull(json, "json");

            MsGraphMeResponse workingResponse = new MsGraphMeResponse();
            var content = JObject.Parse(json);
            workingResponse.UserPrincipalName = content["userPrincipalName"].ToObject<string>();
            return workingResponse;
        }
        public string UserPrincipalName {
            get;
            set;
        }
    }
}
