// Stand-in for Marvin.JsonPatch, which NuGet does not serve here.
// Only the types that IW.Web.Http names: a patch document and its operations.
using System.Collections.Generic;

namespace Marvin.JsonPatch
{
    /// <summary>A JSON Patch (RFC 6902) body for a resource of type <typeparamref name="T"/>.</summary>
    public class JsonPatchDocument<T> where T : class
    {
        public List<Operations.Operation> Operations { get; set; } = new List<Operations.Operation>();
    }
}

namespace Marvin.JsonPatch.Operations
{
    public class Operation
    {
        public string op { get; set; }
        public string path { get; set; }
        public string from { get; set; }
        public object value { get; set; }
    }
}
