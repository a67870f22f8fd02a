/*
 * Attribute carrying a text string, read back through its Text property.
 */
using System;

namespace Limilabs.Infrastructure {
    class EnumTextAttribute : Attribute {
        public string Text { get; private set; }

        public EnumTextAttribute (string text) => Text = text;
    }
}
