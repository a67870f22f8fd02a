// ReSharper disable CheckNamespace

namespace Limilabs.Infrastructure
    // ReSharper restore CheckNamespace
{
    /// <summary>
    /// Holds two strings; callers decide their meaning.
    /// </summary>
    class Pair
    {
        public string First { get; set; }
        public string Second { get; set; }
    }
}
