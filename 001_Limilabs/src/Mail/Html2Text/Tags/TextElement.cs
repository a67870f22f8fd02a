/*
 * Wraps a text token, giving its whitespace-collapsed, symbol-converted text and handing itself to
 * a writer for output.
 */
using Limilabs.Infrastructure;

namespace Limilabs.Mail.Html2Text.Tags
{
  class TextElement : HtmlElement
  {
    #region Constructors

    public TextElement(HtmlToken token)
      : base(token)
    {
    }

    #endregion

    #region Methods

    public string GetText()
    {
      string text = Token.Raw.ReplaceWhitespacesWithSpace();
      return new HtmlSymbolsConverter(text).Convert();
    }

    public override void Write(IWriter writer)
    {
      writer.Write(this);
    }

    #endregion
  }
}
