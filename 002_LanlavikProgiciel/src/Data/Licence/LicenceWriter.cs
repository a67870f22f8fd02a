/*
 * Licence writer built on BinaryBlockWriter, constructed with or without a target stream and
 * passing it straight to the base.
 */
using System.IO;
using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;
using Lanlavik.Progiciel.Data.Licence.IO;
using Lanlavik;

namespace Lanlavik.Progiciel.Data.Licence
{
    internal class LicenceWriter : BinaryBlockWriter
    {
        public LicenceWriter()
            : base() { }

        public LicenceWriter(Stream stream) : base(stream) { }

        public void Write(Stream stream)
        { }
    }
}
