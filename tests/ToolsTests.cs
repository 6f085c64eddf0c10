using System.Data;
using System.IO;
using WebPrintOCX;
using Xunit;

namespace Tests
{
    public class ToolsTests
    {
        [Fact]
        public void BadXmlShowsTheErrorAndGivesAnEmptyDataSet()
        {
            DataSet data = null;
            var messages = Ui.Run(() => data = Tools.XmlStringToDataSet("<NewDataSet><Table>"));
            Assert.Empty(data.Tables);
            Assert.Single(messages);
        }
    }
}
