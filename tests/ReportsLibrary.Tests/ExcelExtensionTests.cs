using OfficeOpenXml;
using OfficeOpenXml.Drawing.Chart;
using System;
using System.Drawing;
using System.Linq;
using System.Xml;
using Xunit;

namespace ReportsLibrary.Tests {
    public class ExcelExtensionTests {
        static string[] Values(ExcelChart chart, string xpath) =>
            chart.ChartXml.SelectNodes(xpath, chart.WorkSheet.Drawings.NameSpaceManager).Cast<XmlNode>().Select(node => node.Value).ToArray();

        [Fact]
        public void SetSeriesStyleWritesTheLineOfItsSeries() {
            using(var pack = new ExcelPackage()) {
                var ws = pack.Workbook.Worksheets.Add("Datos");
                var chart = (ExcelLineChart)ws.Drawings.AddChart("Linea", eChartType.Line);
                var first = chart.Series.Add(ws.Cells["B1:B3"], ws.Cells["A1:A3"]);
                var second = chart.Series.Add(ws.Cells["C1:C3"], ws.Cells["A1:A3"]);

                chart.SetSeriesStyle(second, Color.FromArgb(0x12, 0x34, 0x56), 1.5m);
                chart.SetSeriesStyle(first, Color.Red);

                // The line's attributes, then its colour: a width only where one is given.
                Assert.Equal(new[] { "19050", "rnd", "123456" }, Values(chart, "//c:ser[c:idx/@val='1']/c:spPr/a:ln/@* | //c:ser[c:idx/@val='1']/c:spPr/a:ln//a:srgbClr/@val"));
                Assert.Equal(new[] { "FF0000" }, Values(chart, "//c:ser[c:idx/@val='0']/c:spPr/a:ln/@* | //c:ser[c:idx/@val='0']/c:spPr/a:ln//a:srgbClr/@val"));
            }
        }

        [Fact]
        public void SetSeriesStyleRefusesANegativeThicknessAndAForeignSeries() {
            using(var pack = new ExcelPackage()) {
                var ws = pack.Workbook.Worksheets.Add("Datos");
                var chart = (ExcelLineChart)ws.Drawings.AddChart("Linea", eChartType.Line);
                var series = chart.Series.Add(ws.Cells["B1:B3"], ws.Cells["A1:A3"]);
                var other = (ExcelLineChart)ws.Drawings.AddChart("Otra", eChartType.Line);
                var foreign = other.Series.Add(ws.Cells["B1:B3"], ws.Cells["A1:A3"]);

                Assert.Throws<ArgumentOutOfRangeException>(() => chart.SetSeriesStyle(series, Color.Red, -1m));
                Assert.Throws<InvalidOperationException>(() => chart.SetSeriesStyle(foreign, Color.Red));
            }
        }

        [Fact]
        public void SetDataPointStyleLabelsOnlyBlackSlices() {
            using(var pack = new ExcelPackage()) {
                var ws = pack.Workbook.Worksheets.Add("Datos");
                var chart = (ExcelPieChart)ws.Drawings.AddChart("Torta", eChartType.Pie3D);
                chart.Series.Add(ws.Cells["B1:B3"], ws.Cells["A1:A3"]);

                chart.SetDataPointStyle(0, Color.Green);
                chart.SetDataPointStyle(1, Color.Black, true);

                Assert.Equal(new[] { "008000", "000000" }, Values(chart, "//c:dPt/c:spPr/a:solidFill/a:srgbClr/@val"));
                Assert.Equal(new[] { "1" }, Values(chart, "//c:dLbls/c:dLbl/c:idx/@val"));
                Assert.Equal(new[] { "1", "1" }, Values(chart, "//c:dLbls//c:showVal/@val"));
            }
        }
    }
}
