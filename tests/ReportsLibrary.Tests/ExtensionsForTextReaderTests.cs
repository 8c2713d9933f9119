using ReportBuilder.System.IO;
using System.IO;
using Xunit;

namespace ReportsLibrary.Tests {
    public class ExtensionsForTextReaderTests {
        [Fact]
        public void ReadLinesKeepsTheSegmentAfterTheLastDelimiter() {
            Assert.Equal(new[] { "a", "", "b" }, new StringReader("a;;b").ReadLines(';'));
            Assert.Equal(new[] { "a" }, new StringReader("a;").ReadLines(';'));
        }
    }
}
