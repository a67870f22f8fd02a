/*
 * Reads a 16-byte GUID from the reader and shows it in Guid's standard string form.
 */
using System;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Mail.Tnef.Mapi.Values
{
    internal class GuidMapiValue : MapiValue
    {
        public Guid Guid { get; private set; }

        public override void Read(BinaryReader reader)
        {
            Guid = new Guid(reader.ReadBytes(16));
        }

        public override string ToString()
        {
            return Guid.ToString();
        }
    }
}
