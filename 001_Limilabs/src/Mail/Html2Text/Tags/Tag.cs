/*
 * An HTML element node that holds child elements, an optional end token, and attributes parsed
 * lazily from the raw start token. The search methods walk the children, removal rebuilds the
 * child lists recursively, and Write passes the node to an IWriter.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Limilabs.Mail.Html2Text.Tags
{
    class Tag : HtmlElement
    {
        /// <summary>
        /// Stays null until the first attribute lookup; Attributes then fills it once from the raw
        /// token text.
        /// </summary>
        Dictionary<string, string> _attributes;

        public HtmlToken EndToken { get; set; }

        public List<HtmlElement> Children { get; private set; }

        Dictionary<string, string> Attributes
        {
            get { return _attributes ?? (_attributes = ParseAttributes()); }
        }

        public Tag(HtmlToken token)
            : base(token)
        {
            Children = new List<HtmlElement>();
        }

        /// <summary>
        /// Depth-first and pre-order: a child is checked before its own descendants and before
        /// later siblings, so the first match in document order is returned, or null if there is
        /// none. Tag names are compared case-sensitively.
        /// </summary>
        public Tag FindTag(string tagName)
        {
            foreach (var child in Children)
            {
                var tag = child as Tag;
                if (tag == null)
                    continue;

                if (tag.Token.TagName == tagName)
                    return tag;

                Tag found = tag.FindTag(tagName);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Unlike FindTag, this looks only at direct children and collects every match.
        /// </summary>
        public List<Tag> FindTags(string tagName)
        {
            var found = new List<Tag>();

            foreach (var child in Children)
            {
                var childTag = child as Tag;
                if (childTag == null)
                    continue;

                if (childTag.Token.TagName == tagName)
                    found.Add(childTag);
            }
            return found;
        }

        /// <summary>
        /// Removes matching tags, with all their descendants, at every depth. It assigns a new
        /// Children list rather than editing the old one in place.
        /// </summary>
        public void RemoveTags(string tagName)
        {
            var newChildren = new List<HtmlElement>();
            foreach (var child in Children)
            {
                var childTag = child as Tag;
                if (childTag != null)
                {
                    if (childTag.Token.TagName == tagName)
                        continue;
                    childTag.RemoveTags(tagName);
                }
                newChildren.Add(child);
            }
            Children = newChildren;
        }

        public string GetAttribute(string attributeName)
        {
            // The name is matched as given, but stored keys are lower-cased, so callers must pass
            // lower-case names such as "alt".
            if (!Attributes.ContainsKey(attributeName))
                return null;

            return Attributes[attributeName];
        }

        Dictionary<string, string> ParseAttributes()
        {
            var attributes = new Dictionary<string, string>();
            // Matches key="value" or key='value' pairs. Unquoted values, empty quoted values and
            // bare attributes do not match and are absent.
            var p = new Regex("(?'key'\\w+)(\\s*)=(\\s*)(?:\\\"(?'value'[^\\\"]+)\\\"|\\'(?'value'[^\\']+)\\')");
            var matches = p.Matches(Token.Raw);
            foreach (Match match in matches)
            {
                string key = match.Groups["key"].Value;
                string value = match.Groups["value"].Value;

                // Keys are lower-cased, and a repeated attribute keeps the last value seen, so
                // ALT="a" alt="b" yields alt = "b".
                key = key.ToLower();
                if (attributes.ContainsKey(key))
                {
                    attributes[key] = value;
                    continue;
                }
                attributes.Add(key, value);
            }

            return attributes;
        }

        public override void Write(IWriter writer)
        {
            writer.Write(this);
        }

        public override string ToString()
        {
            return Token.ToString();
        }
    }
}
