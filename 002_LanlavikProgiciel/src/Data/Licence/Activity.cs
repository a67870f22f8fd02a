/*
 * Activity entry whose members all come from the NamedValue base.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Activité.
    /// </summary>
    public class Activity :NamedValue
    {
        public Activity()
        {}   
    }
}
