using System;
namespace Limilabs.Mail.Headers
{
    /// <summary>
    /// http://www.w3.org/Protocols/rfc1341/5_Content-Transfer-Encoding.html
    /// </summary>
    [Serializable]
    public class MimeEncoding : BasicConstant
    {
        /// <summary>
        /// Constructors are hidden - use publics instances.
        /// </summary>
        /// <param name="name">Encoding name, for example: quoted-printable</param>
        internal MimeEncoding(string name) : base(name)
        {
        }

        /// <summary>
        /// Normal ASCII: 7-bit chars in the range 0 to 127 decimal. 
        /// No encoding done. Doesn't work with 8-bit alphabets like Cyrillic.
        /// </summary>
        public static MimeEncoding Bit7 = new MimeEncoding("7bit");

        /// <summary>
        /// Like 7bit except can include 8-bit codes. 8bit is not
        /// transmittion worthy, Base64 or QP should be used 
        /// instead.
        /// </summary>
        public static MimeEncoding Bit8 = new MimeEncoding("8bit");

        /// <summary>
        /// No encoding done.
        /// </summary>
        public static MimeEncoding Binary = new MimeEncoding("binary");

        /// <summary>
        /// Full range of 8-bit codes all encoded printable ASCII. 
        /// Unencoded lines cannot exceed 76 chars long. 
        /// Quoting is defined precisely and works with all modern email clients.
        /// Not suitable for binary data.
        /// </summary>
        public static MimeEncoding QuotedPrintable = new MimeEncoding("quoted-printable");

        /// <summary>
        /// Full range of 8-bit data encoded as printable ASCII. 
        /// Base64-encoded messages often are about 130% of the size of the original. 
        /// Unencoded lines cannot exceed 76 chars long. 
        /// Works will all modern email clients.
        /// </summary>
        public static MimeEncoding Base64 = new MimeEncoding("base64");

        /// <summary>
        /// Non-standard x-uuencode encoding.
        /// </summary>
        public static MimeEncoding XUUE = new MimeEncoding("x-uuencode");
        /// <summary>
        /// Uuencode encoding. No standards, just convention.
        /// </summary>
        public static MimeEncoding UUE = new MimeEncoding("uuencode");
    }
}
