/*
 * Writes the HTML body to a file and saves each inline image it references into the same folder,
 * rewriting the cid: references to the saved file names.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Limilabs.Mail.MIME;

namespace Limilabs.Mail
{
    class HtmlSaver
    {
        readonly IMail _mail;

        public HtmlSaver(IMail mail)
        {
            _mail = mail;
        }

        public void SaveHtmlAs(string path)
        {
            string folder = Path.GetDirectoryName(path);
            // A bare file name has no folder part, so nothing is created and images are saved
            // relative to the current directory.
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            string html = _mail.GetBodyAsHtml();
            // Original HTML keeps its declared encoding. HTML built from plain text is written as
            // UTF-8, which matches the charset declared in that generated page.
            Encoding bodyEncoding = _mail.IsHtml ? _mail.HtmlData.Encoding : Encoding.UTF8;
            var matcher = new System.Text.RegularExpressions.Regex("cid\\:(?<thecid>[^\">\\s]+)");
            
            html = matcher.Replace(html, match =>
            {
                string cid = match.Groups["thecid"].Value;
                MimeData visual = _mail.Visuals[cid];
                // An unknown id loses the "cid:" prefix but keeps the id text, so "cid:logo1"
                // becomes "logo1".
                if (visual == null)
                    return cid;
                string name = visual.SafeFileName;
                visual.Save(Path.Combine(folder, name));
                return name;
            });
            File.WriteAllText(path, html, bodyEncoding);
        }
    }
}
