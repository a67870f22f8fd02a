/*
 * Serializes an object to compact JSON, writing System.Version values as strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanlavik.UpdaterService.Helpers
{
    static class TraceHelper
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None, new VersionConverter());
        }
    }
}
