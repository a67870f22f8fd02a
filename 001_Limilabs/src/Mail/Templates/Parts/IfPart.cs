using System.Collections.Generic;
using System.Text;

namespace Limilabs.Mail.Templates.Parts
{
    /// <summary>
    /// Renders a conditional block: the inner tokens are split into true and false branches at an
    /// else command token, and only the branch picked by the named boolean value is rendered with
    /// the enclosing data.
    /// </summary>
    class IfPart : TemplatePart
    {
        readonly string _conditionName;
        readonly List<TemplateToken> _trueTokens;
        readonly List<TemplateToken> _falseTokens;

        public IfPart(string conditionName, List<TemplateToken> inner)
        {
            _conditionName = conditionName;
            _trueTokens = new List<TemplateToken>();
            _falseTokens = new List<TemplateToken>();
            SplitTrueAndFalseTokens(inner);
        }

        void SplitTrueAndFalseTokens(List<TemplateToken> tokens)
        {
            var goesIntoTrueList = true;

            foreach (var t in tokens)
            {
                // Else tokens themselves are dropped; tokens before the first one form the true
                // branch and the rest the false branch. With no else the false branch is empty, so
                // a false condition renders nothing.
                if (t.IsCommand && t.Text == "else")
                    goesIntoTrueList = false;
                else if (goesIntoTrueList)
                    _trueTokens.Add(t);
                else
                    _falseTokens.Add(t);
            }
        }

        public override void Render(StringBuilder writer)
        {
            // The value is unboxed as bool, so a non-boolean value makes this cast throw.
            var conditionValue = (bool) _dataProvider.GetValue(_conditionName);
            var template = new Template(conditionValue ? _trueTokens : _falseTokens);
            template.PermanentDataFrom(_dataProvider);
            writer.Append(template.Render());
        }
    }
}
