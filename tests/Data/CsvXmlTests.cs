/*
 * Reads CSV and XML tables through their data readers and writes CSV through CSVDataWriter. The
 * writer is fed either by DataCopy or by being given a schema and then a reader's current row.
 */
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Lanlavik.Data;
using Lanlavik.Data.Xml;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// CSV and XML data readers and writers, and DataCopy from a reader to a writer.
    /// </summary>
    public class CsvXmlTests
    {
        [Fact]
        public void ACsvFileIsCopiedThroughDataCopyAndReadBack()
        {
            // Ana's comment is quoted: doubled quotes stand for one quote and the semicolon inside
            // is data, so the parsed value is says "hi"; twice.
            string source = "Name;Comment\r\nAna;\"says \"\"hi\"\"; twice\"\r\nBob;plain\r\n";
            var reader = new CSVDataReader(new StringReader(source), CultureInfo.InvariantCulture) { FieldSeparator = ';', FirstLineIsColumnNames = true };
            var output = new StringWriter();
            // The writer must quote that value again with the delimiter, or reading the output
            // back would split it at its semicolon.
            var writer = new CSVDataWriter(output, CultureInfo.InvariantCulture) { FieldSeparator = ';', TextFieldDelimitor = '"' };

            new DataCopy { Reader = reader, Writer = writer }.Execute();

            var copy = new CSVDataReader(new StringReader(output.ToString()), CultureInfo.InvariantCulture) { FieldSeparator = ';', FirstLineIsColumnNames = true };
            Assert.True(copy.Read());
            Assert.Equal("Ana", copy["Name"]);
            Assert.Equal("says \"hi\"; twice", copy["Comment"]);
            Assert.True(copy.Read());
            Assert.Equal("plain", copy.GetString(copy.GetOrdinal("Comment")));
            Assert.False(copy.Read());
        }

        [Fact]
        public void ACsvReaderDescribesOneColumnPerSchemaRowAndAWriterOnATextWriterSeparatesWithTabs()
        {
            var reader = new CSVDataReader(new StringReader("Name;City\r\nAna;Lyon\r\n"), CultureInfo.InvariantCulture) { FieldSeparator = ';', FirstLineIsColumnNames = true };
            Assert.True(reader.Read());
            DataTable schema = reader.GetSchemaTable();
            Assert.Equal(new[] { "Name", "City" }, schema.Rows.Cast<DataRow>().Select(r => (string)r["ColumnName"]).ToArray());

            var output = new StringWriter();
            // No FieldSeparator is set here, and the output is expected to be tab separated.
            var writer = new CSVDataWriter(output, CultureInfo.InvariantCulture);
            writer.SetSchemaTable(schema);
            // The reader is already on the Ana row, and that row is the one written under the
            // header; Close comes before the output is read.
            writer.Append(reader);
            writer.Close();
            Assert.Equal(new[] { "Name\tCity", "Ana\tLyon" }, output.ToString().Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void AnXmlTableIsReadAsRecords()
        {
            // ColumnsName and ColumnsType map the attribute names a and b to columns, and each REC
            // element is one record.
            string xml = "<TABLES><TBL ID=\"T\"><ColumnsName a=\"Id\" b=\"Label\" /><ColumnsType a=\"string\" b=\"string\" /><REC a=\"1\" b=\"One\" /><REC a=\"2\" b=\"Two\" /></TBL></TABLES>";
            var reader = new XmlDataReader(XmlReader.Create(new StringReader(xml)));
            var schema = reader.GetSchemaTable();
            Assert.Equal(2, schema.Rows.Count);
            Assert.True(reader.Read());
            Assert.Equal("One", reader.GetString(1));
            Assert.True(reader.Read());
            // Both columns are typed string, so the value is converted before it is compared with
            // 2.
            Assert.Equal(2, System.Convert.ToInt32(reader.GetValue(0)));
            Assert.False(reader.Read());
        }
    }
}
