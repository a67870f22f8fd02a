/*
 * Turns parsed tokens into parts once, at construction, then renders them against a layered data
 * source. The composite provider holds the template's own key dictionary, any permanent providers
 * and at most one current provider from DataFrom; whichever was added last is searched first.
 * Render hands the composite to every part, and block parts build nested templates over the same
 * chain.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Limilabs.Mail.Templates.Data;
using Limilabs.Mail.Templates.Parts;
using Limilabs.Templates.Data;

namespace Limilabs.Mail.Templates
{
    public class Template
    {
        readonly List<TemplateToken> _tokens;
        readonly List<TemplatePart> _parts;
        readonly CompositeDataProvider _compositeProvider = new CompositeDataProvider();
        readonly DictionaryDataProvider _dictionaryProvider = new DictionaryDataProvider();
        /// <summary>
        /// Null until the first DataFrom; removing null from the composite then finds nothing and
        /// changes nothing.
        /// </summary>
        ITemplateDataProvider _currentData;

        internal Template(List<TemplateToken> tokens)
        {
            _tokens = tokens;
            // Parts are built once, so a template can render many times without reparsing.
            _parts = CreateParts(tokens);
            BuildDataProvider();
        }

        void BuildDataProvider()
        {
            _compositeProvider.Add(_dictionaryProvider);
        }

        internal List<TemplateToken> GetTokens()
        {
            return _tokens;
        }

        public static Template Create(string templateText)
        {
            var tokens = new TemplateParser(templateText).Parse();
            return new Template(tokens);
        }

        public static Template FromFile(string filePath)
        {
            return Create(File.ReadAllText(filePath));
        }

        public Template ClearDataSources()
        {
            // Clearing empties the key dictionary and puts it back in the composite, so keys added
            // later are still found.
            _currentData = null;
            // Permanent providers are dropped too, not only the current one.
            _compositeProvider.Clear();
            _dictionaryProvider.Clear();
            BuildDataProvider();

            return this;
        }

        public Template DataFrom(object data)
        {
            var newData = new ReflectorFactory().Create(data);
            UseAsCurrent(newData);

            return this;
        }

        public Template DataFrom(IDictionary data)
        {
            var newData = new DictionaryDataProvider(data);
            UseAsCurrent(newData);

            return this;
        }

        void UseAsCurrent(ITemplateDataProvider provider)
        {
            // Only the latest DataFrom provider stays, as ForEachPart relies on when it calls
            // DataFrom per element; it goes to the end of the list and so is searched first.
            _compositeProvider.Remove(_currentData);
            _currentData = provider;
            _compositeProvider.Add(_currentData);
        }

        public Template PermanentDataFrom(object data)
        {
            var newData = new ReflectorFactory().Create(data);
            _compositeProvider.Add(newData);

            return this;
        }

        public Template PermanentDataFrom(IDictionary data)
        {
            var newData = new DictionaryDataProvider(data);
            _compositeProvider.Add(newData);

            return this;
        }

        internal Template PermanentDataFrom(ITemplateDataProvider dataProvider)
        {
            _compositeProvider.Add(dataProvider);
            return this;
        }

        public string Render()
        {
            // The provider is assigned on every render, so data changes between renders take
            // effect.
            _parts.ForEach(x => x.SetDataProvider(_compositeProvider));

            var sb = new StringBuilder();
            _parts.ForEach(x => x.Render(sb));

            return sb.ToString();
        }

        static List<TemplatePart> CreateParts(List<TemplateToken> tokens)
        {
            var parts = new List<TemplatePart>();
            var factory = new PartFactory();
            // The cast boxes the list's struct enumerator, so ReadUntilEndToken advances this same
            // position; passed unboxed, it would get a copy and the block's tokens would be read
            // again here. Example: [if x] A [end] B gives an IfPart over A, then a text part for
            // B.
            var enumerator = (IEnumerator<TemplateToken>) tokens.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var token = enumerator.Current;

                TemplatePart part;
                if (factory.IsMultiPart(token))
                {
                    var inner = ReadUntilEndToken(enumerator);
                    part = factory.CreateMutliple(token, inner);
                }
                else if (token.IsCommand)
                    part = factory.CreateSubstitute(token);
                else
                    part = factory.CreateText(token);

                parts.Add(part);
            }

            return parts;
        }

        /// <summary>
        /// Counts nested blocks: each foreach or if raises depth, and an end at depth above zero
        /// lowers it and is kept. For [if a] [foreach b] X [end] [end], the body is [foreach b] X
        /// [end]. If tokens run out first, the rest is returned without error.
        /// </summary>
        static List<TemplateToken> ReadUntilEndToken(IEnumerator<TemplateToken> enumerator)
        {
            var inner = new List<TemplateToken>();
            var depth = 0;

            while (enumerator.MoveNext())
            {
                var token = enumerator.Current;
                if (new PartFactory().IsMultiPart(token))
                    depth += 1;

                if (token.IsCommand && token.Text == "end")
                {
                    if (depth == 0)
                        break;
                    depth -= 1;
                }

                inner.Add(token);
            }

            return inner;
        }

        /// <summary>
        /// Reads and writes only the template's own dictionary, not DataFrom data; a missing key
        /// throws TemplateException.
        /// </summary>
        public string this[string key]
        {
            get { return (string) _dictionaryProvider.GetValue(key); }
        set { _dictionaryProvider.Add(key, value); }
        }

        public Template AddKey(string key, string value)
        {
            this[key] = value;
            return this;
        }
    }
}
