// Stand-in for Marvin.JsonPatch, which NuGet does not serve here.
// Only the types that IW.Web.Http names: a patch document and its operations.
namespace Marvin.JsonPatch
{
    /// <summary>A JSON Patch (RFC 6902) body for a resource of type <typeparamref name="T"/>.</summary>
    public class JsonPatchDocument<T> where T : class
    {
    }
}

namespace Marvin.JsonPatch.Operations
{
    public class Operation
    {
        public string op { get; set; }
        public string path { get; set; }
        public object value { get; set; }
    }
}
