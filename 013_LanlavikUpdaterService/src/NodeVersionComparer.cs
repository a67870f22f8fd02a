using System.Collections.Generic;
using System.Globalization;
using System.Xml;
namespace Lanlavik.UpdaterService
{
    /// <summary>
    /// Orders manifest version nodes by the text of their Version attribute, as used for sorting or
    /// searching.
    /// </summary>
    internal class NodeVersionComparer : IComparer<XmlNode>
    {
        /// <summary>
        /// Compare deux nodes versions sur leur attribut version
        /// </summary>
        /// <param name="x">premier node</param>
        /// <param name="y">deuxième node</param>
        /// <returns>valeur négative si x est inférieur à y, 0 si équivalent et positive si x est supérieur à y</returns>
        public int Compare(XmlNode x, XmlNode y)
        {
            // Both nodes are checked before either attribute is read, so a null argument is
            // reported by name.
            if (x == null)
            {
                throw new System.ArgumentNullException(nameof(x));
            }
            if (y == null)
            {
                throw new System.ArgumentNullException(nameof(y));
            }
            // Case-sensitive culture comparison of the raw attribute text, not a numeric version
            // comparison.
            return string.Compare(x.Attributes["Version"].Value, y.Attributes["Version"].Value, false, CultureInfo.CurrentCulture);
        }
    }
}
