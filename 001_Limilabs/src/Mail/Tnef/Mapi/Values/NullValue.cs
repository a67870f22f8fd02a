/*
 * A value with no payload, so Read takes no bytes from the reader.
 */
using Limilabs.Infrastructure.IO;

namespace Limilabs.Mail.Tnef.Mapi.Values
{
    internal class NullValue : MapiValue
    {
        public override void Read(BinaryReader reader)
        {
        }
    }
}
