/*
 * Holds a WPF Color for a designer attribute and converts it to and from its text form.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Media;

namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class ColorAttribute : SingleValueAttribute<Color>
    {
        public ColorAttribute()
        {
        }

        public ColorAttribute(string name)
            : this()
        {
            Name = name;
        }

        public override void SetValueFromString(string value)
        {
            // Takes any string WPF's ColorConverter understands, such as "Red" or "#FF112233".
            Value = (Color)ColorConverter.ConvertFromString(value);
        }

        public override string GetStringFromValue()
        {
            // Copies the channels into a System.Drawing color so that it can be compared with the
            // named static colors of System.Drawing.Color.
            var netColor = System.Drawing.Color.FromArgb(Value.A, Value.R, Value.G, Value.B);

            var colors = typeof(System.Drawing.Color)
                .GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(System.Drawing.Color));

            // The first named color whose A, R, G and B all match gives its name. For example,
            // opaque 255,0,0 gives "Red". When two names share a value, the first one reflection
            // lists is used.
            foreach (var color in colors)
            {
                var c = (System.Drawing.Color)color.GetValue(null, null);
                if (c.A == netColor.A && c.R == netColor.R && c.G == netColor.G && c.B == netColor.B)
                {
                    return c.Name;
                }
            }

            // With no named match, the color is written as "#RRGGBB". For example, an all-zero
            // default(Color) gives "#000000".
            return System.Drawing.ColorTranslator.ToHtml(netColor);
        }

        public override Color CreateDefaultValue()
        {
            return default(Color);
        }
    }
}
