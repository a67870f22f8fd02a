/*
 * Holds a WPF Visibility value for a designer attribute and converts it to and from the enum
 * member's name.
 */
using System;
using System.Windows;

namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class VisibilityAttribute : SingleValueAttribute<Visibility>
    {
        public VisibilityAttribute()
        {
        }

        public VisibilityAttribute(string name, Visibility value)
            : base(name, value)
        {
        }

        public override void SetValueFromString(string value)
        {
            // Enum.Parse is case-sensitive here, so "Collapsed" parses but an unknown name throws
            // ArgumentException.
            Value = (Visibility)Enum.Parse(typeof(Visibility), value);
        }

        public override string GetStringFromValue()
        {
            // Writes the member name, so the result parses back through SetValueFromString.
            return Value.ToString();
        }

        public override Visibility CreateDefaultValue()
        {
            // Default value is 'Visible'
            return Visibility.Visible;
        }
    }
}
