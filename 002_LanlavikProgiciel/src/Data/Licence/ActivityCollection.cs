using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Collection des Activity
    /// </summary>
    public class ActivityCollection : NamedValueCollection<Activity>
    { 
    }
}
