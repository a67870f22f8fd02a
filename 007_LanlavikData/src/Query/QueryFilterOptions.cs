/*
 * Filter options that add nothing beyond the auto-completion and error-message flags.
 */
using Lanlavik.Data.Query.Internal;

namespace Lanlavik.Data.Query
{
    public class QueryFilterOptions : QueryOptionsBase
    {
    }
}
