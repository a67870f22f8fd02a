/*
 * Supplies the XPath context for the repository index queries. Its only addition is the function
 * compareVersion, which resolves only when no prefix is given; no variables resolve, and
 * whitespace is kept.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Lanlavik.UpdaterService.Helpers
{
    /// <summary>
    /// XPath context of the repository index queries: adds compareVersion(a, b), which compares
    /// two version texts as versions (-1, 0 or 1), so "10.0" is above "9.0".
    /// </summary>
    internal class CustomXSltContext : XsltContext
    {
        public CustomXSltContext()
            : base(new NameTable())
        {
        }

        public override bool Whitespace => true;

        public override int CompareDocument(string baseUri, string nextbaseUri) => 0;

        public override bool PreserveWhitespace(XPathNavigator node) => true;

        public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] ArgTypes)
        {
            // Any other name returns null, leaving the query with an unresolved function.
            return string.IsNullOrEmpty(prefix) && name == "compareVersion" ? new CompareVersionFunction() : null;
        }

        public override IXsltContextVariable ResolveVariable(string prefix, string name)
        {
            return null;
        }

        private class CompareVersionFunction : IXsltContextFunction
        {
            public int Minargs => 2;

            public int Maxargs => 2;

            public XPathResultType ReturnType => XPathResultType.Number;

            public XPathResultType[] ArgTypes => new[] { XPathResultType.String, XPathResultType.String };

            /// <summary>
            /// Parses both texts as System.Version and reduces CompareTo to its sign:
            /// compareVersion('10.0', '9.0') gives 1, and '1.2' against '1.2.0' gives -1, because a
            /// missing build part ranks lower. Text that is not a version, such as the empty string
            /// from an empty node-set, makes the Version constructor throw.
            /// </summary>
            public object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
            {
                return (double)System.Math.Sign(new Version(ToText(args[0])).CompareTo(new Version(ToText(args[1]))));
            }

            private static string ToText(object argument)
            {
                // A node-set argument yields the value of its first node, or an empty string when
                // it has no nodes; any other argument is converted to text with the invariant
                // culture.
                var iterator = argument as XPathNodeIterator;
                return iterator == null ? Convert.ToString(argument, System.Globalization.CultureInfo.InvariantCulture) : (iterator.MoveNext() ? iterator.Current.Value : string.Empty);
            }
        }
    }
}
