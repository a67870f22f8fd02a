// Stand-in for the NRtfTree RTF parser (RtfTree: LoadRtfText, Text), which NuGet does not serve.
// The RTF is converted by the RtfPipe package (RTF to HTML); the text is then taken from the HTML,
// one line per paragraph or line break, lines separated by "\r\n".
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Lanlavik.Data.Internal.Core
{
    /// <summary>
    /// Arbre d'un document RTF, réduit à ce que les appelants lisent : son texte brut.
    /// </summary>
    public class RtfTree
    {
        private static readonly Regex _lineBreaks = new Regex(@"<br\s*/?>|</(p|div|li|h[1-6]|tr)>", RegexOptions.IgnoreCase);
        private static readonly Regex _tags = new Regex(@"<[^>]*>");
        private string _text = string.Empty;

        /// <summary>Charge un document RTF.</summary>
        public int LoadRtfText(string text)
        {
            string html = RtfPipe.Rtf.ToHtml(text ?? string.Empty);
            string withBreaks = _lineBreaks.Replace(html, "\n");
            string plain = WebUtility.HtmlDecode(_tags.Replace(withBreaks, string.Empty));
            var result = new StringBuilder();
            foreach (string line in plain.Replace("\r\n", "\n").Split('\n'))
            {
                result.Append(line.Replace('\u00A0', ' ')).Append("\r\n");
            }
            _text = result.ToString().TrimEnd('\r', '\n');
            return 0;
        }

        /// <summary>Texte brut du document.</summary>
        public string Text
        {
            get { return _text; }
        }
    }
}
