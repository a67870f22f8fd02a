/*
 * Base for MAPI property values; each subtype reads its own bytes in Read.
 */
using Limilabs.Infrastructure.IO;

namespace Limilabs.Mail.Tnef.Mapi.Values
{
    internal abstract class MapiValue
    {
        public abstract void Read(BinaryReader reader);
    }
}
