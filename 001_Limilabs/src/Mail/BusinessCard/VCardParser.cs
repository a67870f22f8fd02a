using Limilabs.Infrastructure;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.BusinessCard
{
    /// <summary>
    /// Turns vCard text into a VCard by reading its header lines and then filling the card from
    /// them.
    /// </summary>
    class VCardParser
    {
        readonly System.Text.Encoding _encoding;

        /// <summary>
        /// Initializes a new instance of the <see cref="VCardParser"/> class.
        /// </summary>
        /// <param name="encoding">Fall back encoding.</param>
        public VCardParser(System.Text.Encoding encoding)
        {
            _encoding = encoding;
        }

        /// <summary>
        /// Falls back to the library's default encoding when the caller does not give one.
        /// </summary>
        public VCardParser() : this(CommonEncodings.Default)
        {
        }

        public VCard Parse(string text)
        {
            var headers = new HeadersParser(_encoding).Parse(text);
            var card = new VCard();
            card.Parse(headers);

            return card;
        }
    }
}
