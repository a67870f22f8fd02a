/*
 * A named value holding a volume number and the activity it belongs to.
 */
namespace Lanlavik.Progiciel.Data.Licence
{
    public class Volume : NamedValue
    {
        public Activity Activity { get; internal set; }
        public double Value { get; set; }
    }
}
