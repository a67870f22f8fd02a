/*
 * Maps tokens to template parts: a command starting with "foreach " or "if " becomes a block part
 * over the inner tokens the caller supplies, any other command a substitution, and plain text a
 * text part.
 */
using System.Collections.Generic;

namespace Limilabs.Mail.Templates.Parts
{
    class PartFactory
    {
        public TemplatePart CreateMutliple(TemplateToken token, List<TemplateToken> inner)
        {
            if (token.Text.StartsWith("foreach "))
            {
                // The name is the second space-separated word, so "foreach items" gives "items";
                // words after it are ignored, and a double space yields an empty name.
                var collectionName = token.Text.Split(' ')[1];
                return new ForEachPart(collectionName, inner);
            }

            if (token.Text.StartsWith("if "))
            {
                var conditionName = token.Text.Split(' ')[1];
                return new IfPart(conditionName, inner);
            }

            throw new TemplateException("Unknown multiple part");
        }

        public TemplatePart CreateSubstitute(TemplateToken token)
        {
            return new SubstitutePart(token.Text);
        }

        public TemplatePart CreateText(TemplateToken token)
        {
            return new TextPart(token.Text);
        }

        public bool IsMultiPart(TemplateToken token)
        {
            return token.IsCommand &&
                   (token.Text.StartsWith("foreach ") || token.Text.StartsWith("if "));
        }
    }
}
