// Example of ReportsLibrary.ExcelExtension: writes, to the path given as its argument, a workbook
// with a line chart whose two series are styled with SetSeriesStyle and a 3D pie chart whose
// slices are coloured with SetDataPointStyle.
using OfficeOpenXml;
using OfficeOpenXml.Drawing.Chart;
using ReportsLibrary;
using System.Drawing;
using System.IO;

namespace ChartExample {
    class Program {
        static void Main(string[] args) {
            using(var pack = new ExcelPackage()) {
                var ws = pack.Workbook.Worksheets.Add("Datos");
                ws.Cells["A1:C1"].LoadFromArrays(new[] { new object[] { "Día", "Silo 1", "Silo 2" } });
                for(int day = 1; day <= 7; day++) {
                    // Rows 2 to 8 hold days 1 to 7: Silo 1 is 18 + day, 19 to 25, and Silo 2 is 24
                    // - day % 3, so day 4 gives 23.
                    ws.Cells[day + 1, 1, day + 1, 3].LoadFromArrays(new[] { new object[] { day, 18 + day, 24 - day % 3 } });
                }
                var line = (ExcelLineChart)ws.Drawings.AddChart("Temperaturas", eChartType.Line);
                line.SetPosition(0, 0, 4, 0);
                var silo1 = line.Series.Add(ws.Cells["B2:B8"], ws.Cells["A2:A8"]);
                silo1.Header = "Silo 1";
                var silo2 = line.Series.Add(ws.Cells["C2:C8"], ws.Cells["A2:A8"]);
                silo2.Header = "Silo 2";
                line.SetSeriesStyle(silo1, Color.Red, 2.5m);
                // No thickness is given, so only the colour is written and the default width
                // stays.
                line.SetSeriesStyle(silo2, Color.SteelBlue);

                ws.Cells["A11:B14"].LoadFromArrays(new[] {
                    new object[] { "Ok", 12 }, new object[] { "< 20%", 3 }, new object[] { "Falt.", 2 }, new object[] { "S/Comu.", 1 }
                });
                var pie = (ExcelPieChart)ws.Drawings.AddChart("Cables", eChartType.Pie3D);
                pie.SetPosition(16, 0, 4, 0);
                pie.Series.Add(ws.Cells["B11:B14"], ws.Cells["A11:A14"]);
                pie.SetDataPointStyle(0, Color.Green);
                pie.SetDataPointStyle(1, Color.Yellow);
                // Only this black slice also gets grey labels, and they show the value as well as
                // the percentage.
                pie.SetDataPointStyle(2, Color.Black, true);
                pie.SetDataPointStyle(3, Color.Gray);

                // With no argument, args[0] throws here, after the whole workbook has been built.
                pack.SaveAs(new FileInfo(args[0]));
            }
        }
    }
}
