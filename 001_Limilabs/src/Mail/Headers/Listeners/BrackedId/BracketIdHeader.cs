/*
 * Holds a header whose value is an ID between angle brackets. ParseHeaderValue strips comments and
 * brackets into Value, and GetHeaderValue wraps Value in brackets again. Assigning Value marks the
 * header dirty, but parsing sets the field directly and does not.
 */
using System;
using System.Collections.Generic;
using Limilabs.Mail.Headers.Parsers;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.Headers.Listeners.BrackedId
{
    /// <summary>
    /// Represents header value in form: value between <>.
    /// </summary>
    [Serializable]
    internal class BracketIdHeader : BaseHeader
    {
        string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                IsDirty = true;
            }
        }

        public BracketIdHeader(string key) : base (key)
        {
        }

        public override bool IsEmpty
        {
            get { return _value == null; }
        }

        public override void ParseHeaderValue(List<string> values)
        {
            base.ParseHeaderValue(values);

            // An empty value list leaves Value null, which IsEmpty reports as empty. Otherwise
            // only the first value is used.
            if (values.Count == 0)
            {
                _value = null;
                return;
            }

            // Comment inside bracked unexpectedly moves the value!
            // <15B83FBF-67D7-429E-AB74-D890455A5EEB(no spam please in future)@foo.example> 
            // -> (no spam please in future)15B83FBF-67D7-429E-AB74-D890455A5EEB@foo.example

            var remover = new CommentsRemover();
            var withoutComments = remover.Remove(values[0]);

            _value = Parse(withoutComments);
        }

        public override List<string> GetHeaderValue()
        {
            return new List<string>() { RenderWithBrackets(_value) };
        }

        public static string Parse(string id)
        {
            // Each trim removes every leading '<' or trailing '>', and then the quotes go, so
            // "<\"abc\"@host>" gives abc@host.
            string result = id.RemoveAllWhiteSpaces();
            result = result.TrimStart(new[] { '<' });
            result = result.TrimEnd(new[] { '>' });
            result = result.Replace("\"", "");

            return result;
        }

        public static string RenderWithBrackets(string id)
        {
            // A null id renders as "<>" because string concatenation treats null as empty.
            return '<' + id + '>';
        }
    }
}
