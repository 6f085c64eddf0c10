/*
 * Checks the Tools helpers on good and bad input: XML files and strings to DataSet or DataTable,
 * Base64 and hex to text, and binary file reading. Bad input is expected to give an empty result
 * rather than an exception. The XML string parser runs inside Ui.Run because it shows its error in
 * a message box.
 */
using System.Data;
using System.IO;
using WebPrintOCX;
using Xunit;

namespace Tests
{
    public class ToolsTests
    {
        [Fact]
        public void XmlFileIsReadAndConsumedEvenWhenBad()
        {
            string good = Tools.GetTempFileFullPath("xml"), bad = Tools.GetTempFileFullPath("xml");
            File.WriteAllText(good, "<NewDataSet><Table><Id>1</Id></Table><Table><Id>2</Id></Table></NewDataSet>");
            File.WriteAllText(bad, "<NewDataSet><Table>");
            Assert.Equal(2, Tools.ConvertXMLFileToDataSet(good).Tables[0].Rows.Count);
            Assert.Empty(Tools.ConvertXMLFileToDataSet(bad).Tables);
            // Both files are deleted after reading, whether or not parsing succeeded.
            Assert.False(File.Exists(good));
            Assert.False(File.Exists(bad));
        }

        [Fact]
        public void BadInputGivesAnEmptyResult()
        {
            Assert.Equal("", Tools.Base64Decode("not base64!"));
            Assert.Equal("", Tools.Base64Decode(null));
            // Odd length, as in 414, and a non-hex digit, as in 4G, both give an empty string.
            Assert.Equal("", Tools.HexStringToBinaryString("414"));
            Assert.Equal("", Tools.HexStringToBinaryString("4G"));
            // A temp path with nothing written to it gives an empty byte array.
            Assert.Empty(Tools.getBinaryFile(Tools.GetTempFileFullPath("bin")));
        }

        [Fact]
        public void HexPairsAndBase64AreUtf8Text()
        {
            // Each hex pair is one byte, so 41 and 42 become A and B.
            Assert.Equal("AB", Tools.HexStringToBinaryString("4142"));
            Assert.Equal("报表", Tools.Base64Decode(Tools.Base64Encode("报表")));
        }

        [Fact]
        public void OnlyTheFirstTableIsKept()
        {
            // Two element names make two tables, and only the first one, A with its single row, is
            // returned.
            DataTable table = Tools.XmlStringToDataTable("<NewDataSet><A><Id>1</Id></A><B><Id>2</Id></B><B><Id>3</Id></B></NewDataSet>");
            Assert.Equal("A", table.TableName);
            Assert.Single(table.Rows);
            Assert.Empty(Tools.XmlStringToDataTable("<NewDataSet />").Rows);
        }

        [Fact]
        public void BadXmlShowsTheErrorAndGivesAnEmptyDataSet()
        {
            DataSet data = null;
            // Ui.Run closes and collects the message box the parser shows, so the test does not
            // block.
            var messages = Ui.Run(() => data = Tools.XmlStringToDataSet("<NewDataSet><Table>"));
            Assert.Empty(data.Tables);
            Assert.Single(messages);
        }
    }
}
