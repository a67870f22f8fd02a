/*
 * Renders a calendar-style entity as a BEGIN/END block of header lines. RenderOn clears the header
 * list, lets the subclass fill it through the abstract overload, and lets custom headers replace
 * headers with the same key. It then writes the headers and any subclass content. RenderFinal
 * folds each line to 75 characters and joins the lines with CRLF. Parse adopts parsed headers and
 * drops custom ones. Lookups search custom headers before the rest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.PDI {
    /// <summary>
    /// Base class for Vevent, Vtodo, Vjournal.
    /// </summary>
    [Serializable]
    public abstract class BasePdiEntity {
        /// <summary>
        /// Not readonly because Parse swaps in the caller's list.
        /// </summary>
        private List<PdiHeader> _headers = new List<PdiHeader>();
        private readonly List<PdiHeader> _customHeaders = new List<PdiHeader>();
        
        private readonly string _name;

        internal BasePdiEntity(string name) {
            _name = name;
        }

        internal void RenderHeaders(List<string> writer) {
            foreach (var header in _headers) {
                if (!header.IsEmpty)
                    writer.Add(header.Render());
            }
        }

        /// <summary>
        /// Removal runs before AddRange, so custom headers sharing one key all survive and are
        /// appended after the rest, in insertion order.
        /// </summary>
        private void OverrideWithCustomHeaders() {
            _customHeaders.ForEach(x =>
            {
                _headers.RemoveAll(y => x.Key == y.Key);
            });
            _headers.AddRange(_customHeaders);
        }
        
        internal virtual void RenderContent(List<string> writer) { }

        internal abstract void RenderOn(List<PdiHeader> headers);

        internal void RenderOn(List<string> writer) {
            // Clearing first keeps repeated renders from piling up headers; if Parse stored a
            // caller's list, that same list is emptied here.
            _headers.Clear();
            RenderOn(_headers);
            OverrideWithCustomHeaders();

            writer.Add("BEGIN:" + _name);

            RenderHeaders(writer);
            RenderContent(writer);

            writer.Add("END:" + _name);
        }

        internal List<string> Render() {
            var result = new List<string>();
            RenderOn(result);
            return result;
        }

        /// <summary>
        /// Renders final PDI document as string.
        /// </summary>
        /// <returns></returns>
        public string RenderFinal() {
            var lines = Render();
            lines = FoldLines(lines);

            StringBuilder builder = new StringBuilder();
            foreach (var item in lines) {         
                builder.Append(item);
                builder.Append("\r\n");
            }
            return builder.ToString();
        }

        private static List<string> FoldLines(List<string> lines) {
            var result = new List<string>();
            foreach (var item in lines) {
                result.AddRange(FoldLine(item));
            }
            return result;
        }

        /// <summary>
        /// Recursive fold by UTF-16 length: a 160-character line gives 75 characters, then " " plus
        /// 74, then " " plus the last 11.
        /// </summary>
        private static List<string> FoldLine(string line) {
            var result = new List<string>();
            if (line.Length > 75) {
                result.Add(line.Substring(0, 75));
                result.AddRange(FoldLine(" " + line.Substring(75)));
            } else {
                result.Add(line);
            }
            return result;
        }

        internal virtual void ParseInternal(List<PdiHeader> headers) {}

        internal void Parse(List<PdiHeader> headers) {
            // The list is kept, not copied.
            _headers = headers;
            _customHeaders.Clear();
            
            ParseInternal(headers);
        }

        /// <summary>
        /// Gets first matched header.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public PdiHeader GetHeader(string key) {
            return IListExtensions.FirstOrDefault(GetHeaders(key));
        }

        /// <summary>
        /// Gets matched headers.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public List<PdiHeader> GetHeaders(string key) {
            var list = new List<PdiHeader>();
            // Custom headers come first, so GetHeader returns a custom header over a parsed or
            // rendered one with the same key.
            list.AddRange(new PdiHeaderListWrapper(_customHeaders).GetHeaders(key));
            list.AddRange(new PdiHeaderListWrapper(_headers).GetHeaders(key));
            return list;
        }

        /// <summary>
        /// Adds the custom header.
        /// </summary>
        /// <param name="pdiHeader">The PDI header.</param>
        public void AddCustomHeader(PdiHeader pdiHeader) {
            // Duplicates are allowed; the header takes effect at the next render.
            _customHeaders.Add(pdiHeader);
        }
    }
}
