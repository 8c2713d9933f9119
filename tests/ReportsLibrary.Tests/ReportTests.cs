using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Utils;
using Xunit;

namespace ReportsLibrary.Tests {
    public class ReportTests {
        // Init runs once on the sample; the tests read what it wrote.
        static readonly Lazy<string> ExportDirectory = new Lazy<string>(() => {
            var configFile = Sample.Write();
            Program.Init(configFile, false);
            return Path.Combine(Path.GetDirectoryName(configFile), "Reportes");
        });

        static string[] Texts(ExcelWorksheet ws, params string[] addresses) => addresses.Select(address => ws.Cells[address].Text).ToArray();

        static ExcelPackage Open(string report) =>
            new ExcelPackage(new FileInfo(Path.Combine(ExportDirectory.Value, report + " Planta Centro.xlsx")));

        [Fact]
        public void InitWritesBothReportsOfTheSample() {
            using(var tem = Open("Temperaturas"))
            using(var res = Open("Resistencias")) {
                Assert.Equal(new[] { "Silos Norte", "Celdas Sur", "Leyendas" }, tem.Workbook.Worksheets.Select(ws => ws.Name));
                Assert.Equal(new[] { "Silos Norte", "Celdas Sur", "Cables para cambiar", "Leyendas" }, res.Workbook.Worksheets.Select(ws => ws.Name));

                // Silo 1: title in row 3, cable numbers in row 4, thermocouples from row 5.
                var silos = tem.Workbook.Worksheets["Silos Norte"];
                Assert.Equal(new[] { "1", "2", "3", "30" }, Texts(silos, "B4", "C4", "D4", "B5"));
                Assert.Equal("FFFFFFC0", silos.Cells["B5"].Style.Fill.BackgroundColor.Rgb);
                Assert.Equal(new[] { "::", "--", "xx", "**", "tt" }, Enumerable.Range(5, 5).Select(row => silos.Cells[row, 4].Value));
                Assert.Equal("FFC0C0C0", silos.Cells["D5"].Style.Fill.BackgroundColor.Rgb);
                Assert.Equal("NH", tem.Workbook.Worksheets["Celdas Sur"].Cells["B9"].Value);

                var resSilos = res.Workbook.Worksheets["Silos Norte"];
                Assert.Equal(new[] { "100", "p/Cambio", "", "", "X" }, Texts(resSilos, "B5", "A13", "B13", "C13", "D13"));
                Assert.Equal(" NH ", res.Workbook.Worksheets["Celdas Sur"].Cells["B10"].Value);

                // Silos Norte: cables 1-2 (8), 3 (6) and 4 (5), then the totals in row 12: one X.
                var cables = res.Workbook.Worksheets["Cables para cambiar"];
                res.Workbook.Calculate();
                Assert.Equal(new[] { "1-2", "3", "4" }, Texts(cables, "A9", "A10", "A11"));
                Assert.Equal(new[] { "3", "1", "1", "1", "1" }, Texts(cables, "E9", "K9", "F10", "H10", "J11"));
                Assert.Equal(new[] { "1", "7" }, Texts(cables, "M12", "O12"));
            }
        }

        [Fact]
        public void RafterOfAnotherTypeLiesInOneRowWithAGapBetweenCables() {
            using(var tem = Open("Temperaturas")) {
                // Fila 1 of Celdas Sur holds cables 6 (5), 5 (4) and 7 (4) in the order of the data.
                var ws = tem.Workbook.Worksheets["Celdas Sur"];
                Assert.Equal(new[] { "6", "5", "7" }, Texts(ws, "B4", "H4", "M4"));
                Assert.Equal(new[] { "::", "xx", "16", "17", "18", "", "19", "20", "21", "12", "", "--", "**", "--", "**" },
                    Enumerable.Range(2, 15).Select(col => ws.Cells[5, col].Text));
                Assert.Equal(new[] { 6, 11, 16 }, Enumerable.Range(2, 15).Where(col => ws.Cells[5, col].Style.Border.Right.Style == OfficeOpenXml.Style.ExcelBorderStyle.Thin));
            }
        }

        [Theory]
        [InlineData(0, 0, 10, true, "Ok", false)]
        [InlineData(0, 0, 16, true, "Stroked", false)]
        [InlineData(0, 0, -1, true, "Stroked", false)]
        [InlineData(1, -2, 10, true, "LessThanFirstLimit", false)]
        [InlineData(2, -2, 10, true, "LessThanSecondLimit", false)]
        [InlineData(5, -2, 10, true, "MoreThanSecondLimit", true)]
        [InlineData(10, -2, 10, true, "Fail", true)]
        [InlineData(10, -5, 10, true, "CommFail", false)]
        [InlineData(0, 0, 10, false, "CommFail", false)]
        public void CableStateFollowsTheLimits(int failed, short code, int difference, bool enabled, string state, bool toChange) {
            var cable = new Cable {
                Thermocouples = Enumerable.Range(0, 10)
                    .Select(i => new Thermocouple { Resistance = i < failed ? code : (short)100, Difference = i == 9 ? difference : 10 })
                    .ToList()
            };
            var byCableType = new ByCableType();

            Assert.Equal(toChange, Methods.AddCableState(byCableType, cable, enabled, 20, 50));
            Assert.Equal(1, typeof(ByCableType).GetProperty(state).GetValue(byCableType));
            Assert.Equal(1, byCableType.Total);
        }

        [Theory]
        [InlineData(31, 0, true, true, "FFFF0000")]
        [InlineData(30, 0, true, false, "FFF000C0")]
        [InlineData(25, 0, true, false, "FFF000C0")]
        [InlineData(24, 3, false, false, "FFF000C0")]
        [InlineData(24, 2, false, false, "")]
        public void TemperatureFontFollowsTemperaTope(int value, int increase, bool bold, bool underline, string color) {
            using(var pack = new ExcelPackage()) {
                var cell = pack.Workbook.Worksheets.Add("T").Cells["A1"];
                var customerConfig = new CustomerConfig { TemperaTope = 30, IncremenTope = 3 };

                Methods.SetThermocouple(cell, new Thermocouple { Value = value, Increase = increase }, true, customerConfig, true);

                Assert.Equal(new object[] { value, bold, underline, color }, new object[] { cell.Value, cell.Style.Font.Bold, cell.Style.Font.UnderLine, cell.Style.Font.Color.Rgb ?? "" });
            }
        }

        [Theory]
        [InlineData(0, "FFFFFFFF")]
        [InlineData(1, "FFC0C0C0")]
        [InlineData(6, "FFC0C0C0")]
        [InlineData(7, "FFFFFFFF")]
        [InlineData(15, "FFFFFFFF")]
        [InlineData(16, "FFFFFFC0")]
        [InlineData(-1, "FFFFFFC0")]
        public void ResistanceFillFollowsTheDifference(int difference, string fill) {
            using(var pack = new ExcelPackage()) {
                var cell = pack.Workbook.Worksheets.Add("R").Cells["A1"];

                Methods.SetThermocouple(cell, new Thermocouple { Resistance = 120, Difference = difference }, true, new CustomerConfig(), false);

                Assert.Equal((short)120, cell.Value);
                Assert.Equal(fill, cell.Style.Fill.BackgroundColor.Rgb);
            }
        }

        [Fact]
        public void AddByCableTypeGroupsSiloCablesByCountAndTotalsThem() {
            Func<string, int, int, ByCableType> cable = (name, count, ok) => new ByCableType { CableName = name, TCCount = count, Length = count, Ok = ok, Fail = 1 };
            var plants = new List<PlantCablesInfo> {
                new PlantCablesInfo { Name = "Silos", IsSilo = true, CablesInfo = { cable("7", 8, 1), cable("4", 6, 2), cable("3", 8, 3), cable("5", 8, 4) } },
                new PlantCablesInfo { Name = "Celdas", IsSilo = false, CablesInfo = { cable("7", 8, 1), cable("3", 8, 3) } }
            };
            // A new Bitmap has no resolution under libgdiplus, and EPPlus loops on a picture of 0 dpi.
            var logo = new Bitmap(20, 10);
            logo.SetResolution(96, 96);
            using(var pack = new ExcelPackage()) {
                Methods.AddByCableType(plants, pack, "Logo", logo, 100, "Empresa", "Planta", "13/12/2026 08:00");

                var ws = pack.Workbook.Worksheets["Cables para cambiar"];
                // Silos: "3-7" sums cables 3, 5 and 7, then "4", then the totals of every cable.
                Assert.Equal(new[] { "3-7", "8", "8", "3", "4", "Total", "10", "4" }, Texts(ws, "A9", "C9", "E9", "I9", "A10", "D11", "E11", "I11"));
                // Celdas keeps a row per cable.
                Assert.Equal(new[] { "Celdas", "3", "7", "Total" }, Texts(ws, "A12", "A14", "A15", "D16"));
            }
        }
    }
}
