/*
 * Checks that FileContentTypeHelper.GetTypeStream tells PDF, ZIP, Word, Excel and XML content
 * apart from its bytes, and returns Unknown otherwise. Sniff wraps a byte array in a MemoryStream
 * for the helper. OfficePackage builds the Office inputs as real Open Packaging Convention
 * archives, each holding one part of a given content type.
 */
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Text;
using Lanlavik.IO;
using Xunit;

namespace Backend.Tests.CoreRest
{
    public class FileTypeTests
    {
        private static FileContentTypes Sniff(byte[] content)
        {
            using (var stream = new MemoryStream(content))
            {
                return FileContentTypeHelper.GetTypeStream(stream);
            }
        }

        /// <summary>
        /// The Word and Excel inputs differ only in part name and content type, and both bodies
        /// hold the same few bytes.
        /// </summary>
        private static byte[] OfficePackage(string partName, string contentType)
        {
            var content = new MemoryStream();
            using (Package package = Package.Open(content, FileMode.Create))
            using (var writer = new StreamWriter(package.CreatePart(new System.Uri(partName, System.UriKind.Relative), contentType).GetStream()))
            {
                writer.Write("<w/>");
            }
            // The array is taken after the package is disposed, so its parts and index are written
            // by then; ToArray still works on a closed MemoryStream.
            return content.ToArray();
        }

        [Fact]
        public void PdfZipAndTextAreSniffed()
        {
            var zip = new MemoryStream();
            // leaveOpen is true so the MemoryStream stays readable once disposing the archive has
            // written the entry and the central directory.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry("a.txt").Open()))
            {
                writer.Write("hello");
            }

            Assert.Equal(FileContentTypes.Pdf, Sniff(Encoding.ASCII.GetBytes("%PDF-1.7\n%\u00e2\u00e3\n1 0 obj\n<<>>\nendobj\n")));
            Assert.Equal(FileContentTypes.Zip, Sniff(zip.ToArray()));
            Assert.Equal(FileContentTypes.Unknown, Sniff(Encoding.ASCII.GetBytes("just some text\n")));
        }

        [Fact]
        public void XmlOfficePackagesAndBadPdfVersionsAreTold()
        {
            Assert.Equal(FileContentTypes.Word, Sniff(OfficePackage("/word/document.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml")));
            Assert.Equal(FileContentTypes.Excel, Sniff(OfficePackage("/xl/workbook.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml")));
            Assert.Equal(FileContentTypes.Xml, Sniff(Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><root><a/></root>")));
            // The text after the marker must read as a version; here it does not, so the expected
            // result is Unknown.
            Assert.Equal(FileContentTypes.Unknown, Sniff(Encoding.ASCII.GetBytes("%PDF-x.y and more bytes")));
            using (var positioned = new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4\n more bytes")))
            {
                // Starting past the header must not matter: Pdf is still expected, so the helper
                // cannot just read from the caller's position.
                positioned.Position = 5;
                Assert.Equal(FileContentTypes.Pdf, FileContentTypeHelper.GetTypeStream(positioned));
            }
        }
    }
}
