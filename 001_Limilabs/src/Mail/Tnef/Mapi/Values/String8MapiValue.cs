/*
 * A length-prefixed 8-bit string: read like a binary blob and shown as text in the default
 * encoding, with NULs removed.
 */
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Mail.Tnef.Mapi.Values
{
    internal class String8MapiValue : BinaryMapiValue
    {
        public override string ToString()
        {
            return GetText(CommonEncodings.Default);
        }
    }
}
