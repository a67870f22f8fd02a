/*
 * Two flags shared by the filter and search query option classes.
 */
namespace Lanlavik.Data.Query.Internal
{
    public class QueryOptionsBase
    {
        public bool WithAutoCompletion { get; set; }
        public bool WithErrorMessage { get; set; }
    }
}
