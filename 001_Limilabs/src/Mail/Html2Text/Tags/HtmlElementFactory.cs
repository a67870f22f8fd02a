/*
 * Maps each HTML token to an element object: a, li and img tags get their own classes, other tags
 * get a generic Tag, and non-tag tokens get a TextElement.
 */
namespace Limilabs.Mail.Html2Text.Tags
{
  class HtmlElementFactory
  {
    public HtmlElement CreateElement(HtmlToken token)
    {
      if (token.IsTag)
      {
        switch (token.TagName)
        {
          case "a":
            return new ATag(token);

          case "li":
            return new LiTag(token);

          case "img":
            return new ImgTag(token);

          default:
            return new Tag(token);
        }
      }
      
      return new TextElement(token);
    }
  }
}
