/*
 * Feeds XmlDataReader a two-table XML string and checks that each table exposes only its own
 * column schema and records, with NextResult moving from the first table to the second.
 */
using System.IO;
using System.Xml;
using Lanlavik.Data.Xml;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// XmlDataReader over a document of several tables, moved through with NextResult.
    /// </summary>
    public class XmlDataReaderTests
    {
        [Fact]
        public void TheSecondTableIsReadWithItsOwnSchemaAfterNextResult()
        {
            // Each TBL carries a ColumnsName row, a ColumnsType row and one REC row; T1 declares
            // one column, a, and T2 declares two, a and b.
            string xml = "<TABLES>"
                + "<TBL ID=\"T1\"><ColumnsName a=\"Id\" /><ColumnsType a=\"string\" /><REC a=\"1\" /></TBL>"
                + "<TBL ID=\"T2\"><ColumnsName a=\"Code\" b=\"Label\" /><ColumnsType a=\"string\" b=\"string\" /><REC a=\"X\" b=\"Ex\" /></TBL>"
                + "</TABLES>";
            var reader = new XmlDataReader(XmlReader.Create(new StringReader(xml)));

            Assert.Single(reader.GetSchemaTable().Rows);
            Assert.True(reader.Read());
            Assert.False(reader.Read());

            Assert.True(reader.NextResult());
            Assert.Equal(2, reader.GetSchemaTable().Rows.Count);
            Assert.True(reader.Read());
            // Index 1 is the second column, Label, whose value in T2's single record is Ex.
            Assert.Equal("Ex", reader.GetString(1));
            Assert.False(reader.Read());
        }
    }
}
