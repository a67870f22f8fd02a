/*
 * Pairs an include file path with a flag marking that include optional.
 */
namespace Lanlavik.ServiceModel.Configuration
{
    class IncludeRef
    {
        public string FilePath { get; set; }
        public bool Optional { get; set; }
    }
}
