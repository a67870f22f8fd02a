/*
 * Identifies a stream's format from its leading bytes. GetTypeStream rewinds the stream and reads
 * four bytes, then tests them against the signature arrays in a fixed order: zip, PDF, PNG, JPG,
 * BMP. If none matches, it falls back to an XML parse. A zip match goes to
 * IsFindOfficeAndZipStream, which opens the stream as a package to narrow the result to an Office
 * format, XPS or generic Office Open XML. PDF and PNG matches go to helpers that keep reading from
 * where the first read stopped, and the stream is left wherever the checks ended. Inside the try,
 * every failure ends as FileContentTypes.Unknown, either by early return or through a catch.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;

namespace Lanlavik.IO {
    /// <summary>
    /// Helper qui permet de définir le type des fichiers.
    /// </summary>
    /// <remarks>
    /// Structure des documents
    /// http://fr.wikipedia.org/wiki/Fichier_Office_Open_XML_d%E2%80%99images
    /// http://msdn.microsoft.com/fr-fr/library/ee328674.aspx
    /// http://msdn.microsoft.com/fr-fr/library/office/documentformat.openxml.wordprocessing.document.aspx
    /// </remarks>
    public static class FileContentTypeHelper {

        /// <summary>
        /// Only the four bytes read by GetTypeStream are compared against these arrays. Longer
        /// signatures are finished by a helper (PNG, PDF), while the two-byte JPG and BMP arrays
        /// decide the type on their own with no further check.
        /// </summary>
        private static readonly byte[] StartZipFile = new byte[] { 0x50, 0x4B, 0x03, 0x04 };
        private static readonly byte[] StartPdfFile = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D }; // version doc 4 ou 5 en fonction
        private static readonly byte[] StartPngFile = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private static readonly byte[] StartBmpFile = new byte[] { 0x42, 0x4D };
        private static readonly byte[] StartJpgFile = new byte[] { 0xFF, 0xD8 };


        private const string PartContentTypeZipOpc = "[Content_Types].xml";
        /// <summary>
        /// These prefixes are matched with StartsWith against each package part's content type, so
        /// every part type that extends a prefix identifies that format.
        /// </summary>
        private const string PartContentTypeWordDocument = "application/vnd.openxmlformats-officedocument.wordprocessingml"; // xmlns:pkg="http://schemas.microsoft.com/office/2006/xmlPackage"
        private const string PartContentTypeExcelDocument = "application/vnd.openxmlformats-officedocument.spreadsheetml";
        private const string PartContentTypePptDocument = "application/vnd.openxmlformats-officedocument.presentationml";
        private const string PartContentTypeXpsDocument = "application/vnd.ms-package.xps";

        /// <summary>
        /// Méthode qui permet de déterminer le type de certain fichiers
        /// (Office open XML,PDF,ZIP,PNG,XML,JPG,BMP).
        /// </summary>
        /// <remarks>
        /// Stream doit support le CanRead et pour le bon resultat la position du curseur doit être 0
        /// </remarks>
        /// <param name="stream">Stream du fichier.</param>
        public static FileContentTypes GetTypeStream(Stream stream) {
            // Unknown is what every early exit and the catch return.
            FileContentTypes result = FileContentTypes.Unknown;
            // The null test comes first, so Length is never read on a null stream.
            if (stream == null || stream.Length == 0 || stream.CanRead == false) {
                return result;
            }
            try {
                // Si position different du debut
                if (stream.Position > 0) {
                    // The helpers depend on the first read starting at offset 0, so a stream that
                    // is not at the start and cannot seek is reported Unknown.
                    if (stream.CanSeek) {
                        stream.Seek(0, SeekOrigin.Begin);
                    }
                    else {
                        return result;
                    }
                }
                byte[] fileStart = new byte[4];
                // A stream shorter than four bytes, or a short read, yields Unknown, so even a
                // two-byte JPG or BMP signature needs four bytes of data.
                int nbRead = stream.Read(fileStart, 0, 4);
                if (!(nbRead == 4)) {
                    return result;
                }

                // Zip
                if (StreamHelper.CompareBytes(fileStart, StartZipFile) == true) {
                    // Verifie Office Open XML
                    if (!IsFindOfficeAndZipStream(stream, out result)) {
                        // A zip signature is reported at least as Zip: when the package check
                        // fails, the generic type is kept.
                        result = FileContentTypes.Zip;
                    }
                }
                else if (StreamHelper.CompareBytes(fileStart, StartPdfFile, 4) == true) {
                    // Pdf
                    if (IsFindPdfStream(stream)) {
                        // Because of the else-if chain, a four-byte PDF match that fails
                        // IsFindPdfStream stays Unknown and is never tried as PNG, JPG, BMP or
                        // XML.
                        result = FileContentTypes.Pdf;
                    }
                }
                else if (StreamHelper.CompareBytes(fileStart, StartPngFile, 4) == true) {
                    // PNG
                    if (IsFindPngStream(stream)) {
                        result = FileContentTypes.Png;
                    }
                }
                else if (StreamHelper.CompareBytes(fileStart, StartJpgFile, 2) == true) {
                    result = FileContentTypes.Jpg;
                }
                else if (StreamHelper.CompareBytes(fileStart, StartBmpFile, 2) == true) {
                    result = FileContentTypes.Bmp;
                }
                else {
                    // Xml
                    if (IsFindXmlStream(stream)) {
                        // Anything without a known signature is tried as XML, which rereads from
                        // the start; on a non-seekable stream that seek throws and the outer catch
                        // returns Unknown.
                        result = FileContentTypes.Xml;
                    }
                }
            }
            catch (Exception) {
                result = FileContentTypes.Unknown;
            }
            return result;
        }

        #region Private Method

        /// <summary>
        /// Méthode vérifie la validité du Xml
        /// </summary>
        /// <param name="stream">Stream de fichier.</param>
        /// <returns>True si le fichier est un Xml.</returns>
        private static bool IsFindXmlStream(Stream stream) {
            bool result = false;
            // The four signature bytes were already consumed, so the document must be parsed again
            // from offset 0.
            stream.Seek(0, SeekOrigin.Begin);
            try {
                XmlDocument xml = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities, so detection
                // reads only the stream itself.
                xml.XmlResolver = null;
                try {
                    xml.Load(stream);
                    xml.Normalize();
                    // Any well-formed document counts as XML; if Load or Normalize throws, the
                    // catch returns false.
                    result = true;
                }
                finally {
                    xml = null;
                }
            }
            catch (Exception) {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Méthode vérifie la validité du Png
        /// </summary>
        /// <param name="stream">Stream de fichier.</param>
        /// <returns>True si le fichier est un Png.</returns>
        private static bool IsFindPngStream(Stream stream) {
            bool result = false;
            // Lu les 4 octets suivant
            byte[] startPng = new byte[4];
            // After GetTypeStream's read the stream is at offset 4, so these are bytes 4 to 7,
            // compared with StartPngFile from its offset 4 over 4 bytes.
            int nbRead = stream.Read(startPng, 0, 4);
            if (!(nbRead == 4)) {
                return result;
            }
            result = StreamHelper.CompareBytes(startPng, 0, StartPngFile, 4, 4);
            return result;
        }

        /// <summary>
        /// Méthode vérifie la validité du Pdf
        /// </summary>
        /// <param name="stream">Stream de fichier.</param>
        /// <returns>True si le fichier est un Pdf.</returns>
        private static bool IsFindPdfStream(Stream stream) {
            bool result = false;
            // Lu les 11 octets suivant
            byte[] startPdf = new byte[11];
            // Reads bytes 4 to 14: the first must equal the fifth byte of StartPdfFile to complete
            // the five-byte signature, and the other ten carry the version.
            int nbRead = stream.Read(startPdf, 0, 11);
            if (!(nbRead == 11)) {
                return result;
            }
            if (!(startPdf[0] == StartPdfFile[4])) {
                return result;
            }
            string versionString = string.Empty;
            // Collects bytes valued 48 to 57 or 46 as characters and stops at the first other
            // byte, so "1.4" followed by any other byte gives "1.4".
            for (int i = 1; i < startPdf.Length; i++) {
                if (startPdf[i] < 48 || startPdf[i] > 57) {
                    if (!(startPdf[i] == 46)) {
                        break;
                    }
                }
                versionString += ((char)startPdf[i]).ToString();
            }
            if (!string.IsNullOrEmpty(versionString)) {
                try {
                    // Version needs at least two components, so a lone "1" throws
                    // ArgumentException; a malformed string such as "1..4" also throws and is
                    // caught, giving false.
                    Version version = new Version(versionString);
                    result = (version != null);
                }
                catch (ArgumentException) {
                    result = false;
                }
                catch (FormatException) {
                    result = false;
                }
                catch (OverflowException) {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Méthode vérifie la validité du Word.
        /// </summary>
        /// <param name="stream">Stream de fichier.</param>
        /// <param name="FileContentTypesFund">out du type trouvé.</param>
        /// <returns>True si le fichier est de format Open XML ou Zip.</returns>
        private static bool IsFindOfficeAndZipStream(Stream stream, out FileContentTypes FileContentTypesFund) {
            bool result = false;
            FileContentTypesFund = FileContentTypes.Unknown;
            try {
                // If the zip cannot be opened as a package, or the result is not a ZipPackage, the
                // exception reaches the catch and the caller falls back to Zip.
                using (ZipPackage zip = Package.Open(stream, FileMode.Open, FileAccess.Read) as ZipPackage) {
                    FileContentTypesFund = FileContentTypes.Zip;
                    PackagePartCollection parts = zip.GetParts();
                    // A package with no parts stays Zip. With parts it is at least OfficeOpenXML,
                    // and the first part whose content type starts with a prefix fixes the type,
                    // tested in the order Word, Excel, PowerPoint, XPS.
                    if (parts != null && parts.Any()) {
                        // Type Office Open XML
                        FileContentTypesFund = FileContentTypes.OfficeOpenXML;
                        // Verifie syle Word, Excel
                        foreach (PackagePart part in parts) {
                            if (part.ContentType.StartsWith(PartContentTypeWordDocument,StringComparison.InvariantCultureIgnoreCase) == true) {
                                FileContentTypesFund = FileContentTypes.Word;
                                break;
                            }
                            else if (part.ContentType.StartsWith(PartContentTypeExcelDocument, StringComparison.InvariantCultureIgnoreCase) == true) {
                                FileContentTypesFund = FileContentTypes.Excel;
                                break;
                            }
                            else if (part.ContentType.StartsWith(PartContentTypePptDocument, StringComparison.InvariantCultureIgnoreCase) == true) {
                                FileContentTypesFund = FileContentTypes.PowerPoint;
                                break;
                            }
                            else if (part.ContentType.StartsWith(PartContentTypeXpsDocument, StringComparison.InvariantCultureIgnoreCase) == true) {
                                FileContentTypesFund = FileContentTypes.Xps;
                                break;
                            }
                        }
                    }
                }
                // After a successful open the type is no longer Unknown, so this is true exactly
                // when the package opened and was read without error.
                result = FileContentTypesFund != FileContentTypes.Unknown;
            }
            catch (Exception) {
                result = false;
            }
            return result;
        }
        #endregion Private Method
    }
}
