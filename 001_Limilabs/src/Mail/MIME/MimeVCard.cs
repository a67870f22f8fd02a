/*
 * A text part that holds a vCard. The card is parsed from the text on first request and cached;
 * setting a card caches it and renders it into the text, which is stored as UTF-8.
 */
using System;
using Limilabs.Infrastructure;
using Limilabs.Mail.BusinessCard;
using Limilabs.Mail.Headers;

namespace Limilabs.Mail.MIME
{
    [Serializable]
    public class MimeVCard : MimeText
    {
        VCard _vCard;

        internal VCard GetVCard()
        {
            return _vCard ?? (_vCard = new VCardParser(Encoding).Parse(Text));
        }

        internal void SetVCard(VCard vCard)
        {
            Argument.IsNotNull(vCard, "vCard");
            _vCard = vCard;
            Text = vCard.RenderFinal();
        }

        internal MimeVCard(HeaderCollection headers)
            : base(headers)
        {
        }

        protected override void ChooseContentType(string fileName)
        {
            ContentType = ContentType.TextVCard;
        }
    }
}
