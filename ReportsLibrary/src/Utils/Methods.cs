/*
 * Builds two Excel workbooks with EPPlus from one FullData: one for temperatures and one for
 * resistances. GetReports walks the plants. AddPlant writes a sheet per plant in each workbook,
 * laying out rafters with AddRafter and cells with SetThermocouple. It also counts each cable's
 * state into a per-plant PlantCablesInfo through AddCableState and records where cables to change
 * are marked with X. AddByCableType turns those counts and addresses into a summary sheet in the
 * resistance workbook, and AddLegends then appends a key sheet to both. The GetLongSiloOffset
 * helpers map a running thermocouple number to a cable and column for non-silo rafters.
 */
using NLog;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;
using OfficeOpenXml.Table.PivotTable;
using ReportsLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;

namespace Utils
{
    class Methods
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared by SetThermocouple and AddLegends, so a cell's fill and its legend swatch use the
        /// same colour.
        /// </summary>
        private static readonly Color _colorYellow = Color.FromArgb(255, 255, 192);
        private static readonly Color _colorLightGreen = Color.FromArgb(156, 218, 90);
        private static readonly Color _colorGreen = Color.FromArgb(146, 208, 80);
        private static readonly Color _colorViolet = Color.FromArgb(240, 0, 192);
        private static readonly Color _colorGray = Color.FromArgb(192, 192, 192);
        private static readonly Color _colorCyan = Color.FromArgb(153, 255, 255);

        // Failure symbols for resistance codes -1 to -5, in the order of the legends.
        private static readonly string[] _failTem = new[] { "::", "--", "xx", "**", "tt" };
        private static readonly string[] _failRes = new[] { "::::", "----", "xxxx", "****", "tttt" };

        // Blank placeholder for the logo of "Cables para cambiar": a white 200 x 60 PNG.
        private const string LogoBase64 = "iVBORw0KGgoAAAANSUhEUgAAAMgAAAA8CAIAAACsOWLGAAAAgUlEQVR42u3SQREAAAzCMPybBhXbK5HQawoHIgHGwlgYC4yFsTAWGAtjYSwwFsbCWGAsjIWxwFgYC2OBsTAWxgJjYSyMBcbCWBgLjIWxMBYYC2NhLDAWxsJYYCyMhbHAWBgLY4GxMBbGAmNhLIwFxsJYGAuMhbEwFhgLY2EsMBbfBlBNG5X9QwP8AAAAAElFTkSuQmCC";

        /// <summary>
        /// This builds the temperature and the resistance workbooks: one sheet per plant in each,
        /// then "Cables para cambiar" in the resistance one and the legends in both.
        /// </summary>
        public static Reports GetReports(FullData fullData)
        {
            // Both packages live only inside this block; their content leaves through
            // GetAsByteArray before they are disposed, so the returned streams don't depend on
            // them.
            using (var packTem = new ExcelPackage())
            using (var packRes = new ExcelPackage())
            {
                // The summary date comes from the first plant only, and First throws on an empty
                // Plantas, so at least one plant is required.
                string dataDate = fullData.Plantas.First().Date.ToString("dd/MM/yyyy HH:mm");
                // Each plant gets a sheet of its own name in both workbooks, in plant order;
                // ToList runs the lazy Select here, so the plant sheets exist before the summary
                // and legend sheets are appended after them.
                var plantCablesInfoList = fullData.Plantas
                    .Select(plant => AddPlant(plant, fullData, packTem.Workbook.Worksheets.Add(plant.Name), packRes.Workbook.Worksheets.Add(plant.Name)))
                    .ToList();
                // The summary goes only into the resistance workbook, since the X marks its COUNTA
                // formulas count live in the resistance sheets.
                AddByCableType(plantCablesInfoList, packRes, "Logo", Base64ToImage(LogoBase64), 100, fullData.Empresa, fullData.Planta, dataDate);
                // Added after every other sheet, so the legends are the last tab in each workbook.
                AddLegends(packTem, packRes);
                // A MemoryStream built over a byte array starts at position 0, so callers can read
                // it straight away.
                return new Reports { Tem = new MemoryStream(packTem.GetAsByteArray()), Res = new MemoryStream(packRes.GetAsByteArray()) };
            }
        }

        /// <summary>
        /// This writes a plant's sheets: its name and date in row 1, then a block per rafter with
        /// one blank row before it. It returns the plant's cable states for AddByCableType.
        /// </summary>
        private static PlantCablesInfo AddPlant(Plant plant, FullData fullData, ExcelWorksheet wsTem, ExcelWorksheet wsRes)
        {
            // IsSilo picks the layout of every rafter of this plant and, later, whether the
            // summary groups its cables by thermocouple count.
            var plantCablesInfo = new PlantCablesInfo { Name = plant.Name, IsSilo = ReportsLibrary.Program.IsSilo(plant) };
            // One list for the whole plant, so the COUNTA of the first cable counts every X.
            var failInfoRanges = new List<string>();
            SetColumnsFormat(wsTem, true);
            SetColumnsFormat(wsRes, false);
            wsTem.Cells[1, 1].Value = wsRes.Cells[1, 1].Value = $"{plant.Name} {plant.Date:dd/MM/yyyy HH:mm}";
            wsTem.Cells[1, 1].Style.HorizontalAlignment = wsRes.Cells[1, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

            // Each offset is the last row written so far.
            int offsetTem = 1;
            int offsetRes = 1;
            foreach (var rafter in plant.Rafters)
            {
                // The MID flag covers all cables of the rafter: when it is off, every cell shows
                // NH and every cable counts as CommFail.
                bool enabled = fullData.CustomerConfig.MIDEnabled[rafter.NumMid];
                // Cables are laid out in CableOrders order, not list order; First throws if an
                // order names a PhysicalNumber with no cable.
                var cables = rafter.CableOrders.Select(number => rafter.Cables.First(cable => cable.PhysicalNumber == number)).ToList();
                // AddRafter fills this with each cable's column, in the same order as cables; both
                // sheets share one layout, so the second call writes the same values.
                var columns = new int[cables.Count];
                // The temperature sheet has no p/Cambio row, so one is taken off the returned row
                // to keep offsetTem on the block's last row; the next block starts two rows lower,
                // after one blank row. Example: a silo block titled at row 3 with at most 10
                // thermocouples fills rows 5 to 14, so offsetTem becomes 14 and the next title
                // goes at 16.
                offsetTem = AddRafter(wsTem, offsetTem + 2, rafter, cables, plantCablesInfo.IsSilo, enabled, fullData.CustomerConfig, true, columns) - 1;
                // Here the returned row, just below the block, becomes the p/Cambio row for this
                // rafter's X marks; in the example above that is row 15, and the next block is
                // titled at 17.
                offsetRes = AddRafter(wsRes, offsetRes + 2, rafter, cables, plantCablesInfo.IsSilo, enabled, fullData.CustomerConfig, false, columns);

                wsRes.Cells[offsetRes, 1].Value = "p/Cambio";
                for (int i = 0; i < cables.Count; i++)
                {
                    int count = cables[i].Thermocouples.Count;
                    // Cables with the same physical number in different rafters share one
                    // ByCableType, so their states add up; Exists decides the match.
                    var byCableType = plantCablesInfo.CablesInfo.FirstOrDefault(o => o.Exists(cables[i].PhysicalNumber));
                    if (byCableType == null)
                    {
                        // A new entry takes the cable's thermocouple count as both TCCount and
                        // Length, and the plant-wide range list.
                        byCableType = new ByCableType { CableName = cables[i].PhysicalNumber.ToString(), TCCount = count, Length = count, FailInfoRanges = failInfoRanges };
                        plantCablesInfo.CablesInfo.Add(byCableType);
                    }
                    // The X goes in the cable's own column of the p/Cambio row, only when
                    // AddCableState says the cable is to be changed.
                    if (AddCableState(byCableType, cables[i], enabled, fullData.Limite1, fullData.Limite2))
                    {
                        wsRes.Cells[offsetRes, columns[i]].Value = "X";
                    }
                }
                // FullAddress carries the sheet name, so the summary sheet's COUNTA can reach this
                // row. The range runs from column 2 to the rightmost cable column, taking in the
                // empty gaps between non-silo cables. columns.Max throws if the rafter has no
                // cables.
                failInfoRanges.Add(wsRes.Cells[offsetRes, 2, offsetRes, columns.Max()].FullAddress);
            }
            return plantCablesInfo;
        }

        /// <summary>
        /// This writes a rafter's block from row on: a title row, a row with the cables' numbers
        /// and the thermocouple rows. A silo has a column per cable and a row per thermocouple,
        /// numbered in column 1; any other plant has all its thermocouples in one row, with an
        /// empty column between cables. It returns the row below the block and fills columns with
        /// each cable's column.
        /// </summary>
        private static int AddRafter(ExcelWorksheet ws, int row, Rafter rafter, List<Cable> cables, bool isSilo, bool enabled, CustomerConfig customerConfig, bool temperature, int[] columns)
        {
            ws.Cells[row, 1].Value = $"{rafter.SiloFil} {rafter.NumFila}";
            int numbersRow = row + 1;
            int firstRow = row + 2;
            if (isSilo)
            {
                for (int i = 0; i < cables.Count; i++)
                {
                    // Column 1 holds the thermocouple numbers, so cable i goes in column i + 2.
                    columns[i] = i + 2;
                    var thermocouples = cables[i].Thermocouples;
                    for (int j = 0; j < thermocouples.Count; j++)
                    {
                        // Every cable rewrites the numbers in column 1, so the longest cable
                        // decides how far they reach.
                        ws.Cells[firstRow + j, 1].Value = j + 1;
                        SetThermocouple(ws.Cells[firstRow + j, columns[i]], thermocouples[j], enabled, customerConfig, temperature);
                    }
                }
                // Shorter cables leave empty cells below them; the block ends after the longest
                // cable's rows.
                row = firstRow + cables.Max(cable => cable.Thermocouples.Count);
            }
            else
            {
                // Lengths gives, in cable order, how many thermocouples of each cable go in the
                // single row; n numbers them from 1 across all cables.
                int total = rafter.Lengths.Sum();
                for (int n = 1; n <= total; n++)
                {
                    // cable is the 0-based index of the segment holding n; index is n's 0-based
                    // place inside that segment, because the Acum of n - 1 is the total length of
                    // the earlier segments.
                    int cable = GetLongSiloOffsetCount(rafter, n);
                    int index = n - 1 - GetLongSiloOffsetAcum(rafter, n - 1);
                    // Adding cable skips one empty column per earlier cable. With Lengths {3, 2},
                    // n 1 to 3 go to columns 2 to 4 and column 5 stays empty. Then n 4 and 5 go to
                    // columns 6 and 7, with index 0 and 1.
                    int col = n + cable + 1;
                    if (index == 0)
                    {
                        // A cable's first thermocouple fixes its column, where its number and any
                        // X are written.
                        columns[cable] = col;
                    }
                    // This needs Lengths to line up with cables and each cable to hold at least
                    // its Lengths entry of thermocouples.
                    SetThermocouple(ws.Cells[firstRow, col], cables[cable].Thermocouples[index], enabled, customerConfig, temperature);
                    // The last thermocouple of each segment (n 3 and 5 in the example) gets a
                    // right border marking the end of the cable.
                    if (GetLongSiloOffsetFix(rafter, n))
                    {
                        ws.Cells[firstRow, col].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                    }
                }
                row = firstRow + 1;
            }
            // Numbers are written last, because a non-silo cable's column is only known once the
            // loop has reached its first thermocouple.
            for (int i = 0; i < cables.Count; i++)
            {
                ws.Cells[numbersRow, columns[i]].Value = cables[i].PhysicalNumber;
            }
            return row;
        }

        /// <summary>
        /// This writes a thermocouple's cell with the symbols and colours that AddLegends explains:
        /// NH for a MID not enabled, a failure symbol for a negative resistance, else the value.
        /// </summary>
        public static void SetThermocouple(ExcelRange cell, Thermocouple thermocouple, bool enabled, CustomerConfig customerConfig, bool temperature)
        {
            Color color;
            if (!enabled)
            {
                // The resistance sheet pads NH with spaces, matching its legend entry " NH ".
                cell.Value = temperature ? "NH" : " NH ";
                color = _colorGray;
            }
            else if (thermocouple.Resistance < 0)
            {
                // Codes -1 to -5 map to indices 0 to 4, so -3 gives "xx" or "xxxx"; the code must
                // lie in that range for the index to fall inside the arrays.
                cell.Value = (temperature ? _failTem : _failRes)[-thermocouple.Resistance - 1];
                color = _colorGray;
            }
            else if (temperature)
            {
                cell.Value = thermocouple.Value;
                // The background tells an empty reading (white) from one with grain (yellow), as
                // in the legend's first block.
                color = thermocouple.IsEmpty ? Color.White : _colorYellow;
                int tope = customerConfig.TemperaTope;
                // The font rules are checked from hottest down, so at most one applies. With
                // TemperaTope 30, 31 is red, bold and underlined, and 27 is bold violet. A reading
                // of 20 is plain violet when its Increase reaches IncremenTope, and keeps the
                // default font otherwise.
                if (thermocouple.Value > tope)
                {
                    cell.Style.Font.Bold = true;
                    cell.Style.Font.UnderLine = true;
                    cell.Style.Font.Color.SetColor(Color.Red);
                }
                else if (thermocouple.Value >= tope - 5 || thermocouple.Increase >= customerConfig.IncremenTope)
                {
                    // Bold marks only the band within 5 of the top; a reading that is violet only
                    // for its increase stays unbolded.
                    cell.Style.Font.Bold = thermocouple.Value >= tope - 5;
                    cell.Style.Font.Color.SetColor(_colorViolet);
                }
            }
            else
            {
                cell.Value = thermocouple.Resistance;
                int difference = thermocouple.Difference;
                // Difference 1 to 6 is gray, below 0 or above 15 yellow, and 0 or 7 to 15 white;
                // AddCableState counts the yellow case as Stroked.
                color = difference > 0 && difference < 7 ? _colorGray : difference < 0 || difference > 15 ? _colorYellow : Color.White;
            }
            // Every branch sets color, so each cell gets a solid fill.
            cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            cell.Style.Fill.BackgroundColor.SetColor(color);
        }

        /// <summary>
        /// This adds one to the state of a cable in its ByCableType and returns true when the cable
        /// is to be changed (MoreThanSecondLimit or Fail). The percentage of failed thermocouples
        /// is a whole number, compared with the limits.
        /// </summary>
        public static bool AddCableState(ByCableType byCableType, Cable cable, bool enabled, int limite1, int limite2)
        {
            var thermocouples = cable.Thermocouples;
            // Every negative code counts as failed, -5 included.
            int failed = thermocouples.Count(thermocouple => thermocouple.Resistance < 0);
            // A disabled MID, or a cable whose readings are all -5, counts as CommFail and is
            // never marked for change. All is true on an empty list, so a cable with no
            // thermocouples also ends here, and the division below never sees a zero count.
            if (!enabled || thermocouples.All(thermocouple => thermocouple.Resistance == -5))
            {
                byCableType.CommFail++;
                return false;
            }
            // Reached only when some reading isn't -5, so this is a full failure with at least one
            // other code; it marks the cable for change.
            if (failed == thermocouples.Count)
            {
                byCableType.Fail++;
                return true;
            }
            // Integer division truncates: 3 of 8 failed gives 37, and 1 of 150 gives 0, which then
            // takes the no-failure branch.
            int percent = failed * 100 / thermocouples.Count;
            if (percent == 0)
            {
                // With no failures counted, the cable is Stroked if any difference is below 0 or
                // above 15, the yellow cells of SetThermocouple, and Ok otherwise.
                if (thermocouples.Any(thermocouple => thermocouple.Difference < 0 || thermocouple.Difference > 15))
                    byCableType.Stroked++;
                else
                    byCableType.Ok++;
            }
            else if (percent < limite1)
                byCableType.LessThanFirstLimit++;
            else if (percent < limite2)
                byCableType.LessThanSecondLimit++;
            else
            {
                // With limite1 20 and limite2 50, 10% is LessThanFirstLimit and 37%
                // LessThanSecondLimit, while 50% or more lands here. Apart from Fail, this is the
                // one branch that returns true.
                byCableType.MoreThanSecondLimit++;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Writes the "Cables para cambiar" sheet: a logo and title header, client data in rows 3
        /// to 5, then one block per plant. Each block lists every cable, or for silos every
        /// thermocouple count, with its state counts, row totals, a totals row and a COUNTA of the
        /// plant's X marks.
        /// </summary>
        public static void AddByCableType(List<PlantCablesInfo> plantCablesInfoList, ExcelPackage pack, string logoName, Image vellaraLogo, int logoPercent, string empresa, string planta, string dataDate)
        {
            // Column 15 (O) is the last column of every header and block, and holds the per-row
            // totals.
            int headerLimit = 15;
            var ws = pack.Workbook.Worksheets.Add("Cables para cambiar");
            ws.TabColor = Color.Magenta;
            // SetPosition takes row, row offset in pixels, column and column offset, so the
            // picture sits just inside A1, in the box bordered around A1:C2; SetSize scales it by
            // percent.
            var picture = ws.Drawings.AddPicture(logoName, vellaraLogo);
            picture.SetPosition(0, 10, 0, 16);
            picture.SetSize(logoPercent);

            ws.Row(1).Height = 45;
            ws.Row(2).Height = 20;

            int initialCol = 4;
            // Title and subtitle are merged across D to O, to the right of the logo box.
            ws.Cells[1, initialCol, 1, headerLimit].Merge = true;
            ws.Cells[1, initialCol].Value = "Sistema de control de temperatura";
            ws.Cells[1, initialCol].Style.Font.Size = 20;
            ws.Cells[1, initialCol].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            ws.Cells[2, initialCol, 2, headerLimit].Merge = true;
            ws.Cells[2, initialCol].Value = $"Estado de cables por tipos de cables al {dataDate}";
            ws.Cells[2, initialCol].Style.Font.Size = 18;
            ws.Cells[2, initialCol].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

            using (var range = ws.Cells[1, 1, 2, initialCol - 1])
            {
                range.Style.Border.BorderAround(ExcelBorderStyle.Thin);
            }

            using (var range = ws.Cells[1, initialCol, 2, headerLimit])
            {
                range.Style.Border.Top.Style = ExcelBorderStyle.Thin;
                range.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                range.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                range.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            }

            ws.Cells[3, 1].Value = "Cliente:";
            ws.Cells[3, 2].Value = empresa;
            ws.Cells[4, 1].Value = "Planta:";
            ws.Cells[4, 2].Value = planta;
            ws.Cells[5, 1].Value = "Fecha:";
            ws.Cells[5, 2].Value = dataDate;
            // Bold covers the whole A3:O5 box, though only columns A and B hold text.
            ws.Cells[3, 1, 5, headerLimit].Style.Font.Bold = true;
            using (var range = ws.Cells[3, 1, 5, headerLimit])
            {
                range.Style.Border.BorderAround(ExcelBorderStyle.Thin);
            }

            // Row 6 stays blank. Each plant's block begins right after the previous totals row, so
            // blocks follow one another with no gap.
            int offset = 6;

            plantCablesInfoList.ForEach(plant =>
            {
                var cableInfoList = plant.CablesInfo;

                // rangeBegin is the plant-name row, where the thick border around the whole block
                // starts.
                int rangeBegin = ++offset;

                ws.Cells[offset, 1].Value = plant.Name;
                using (var range = ws.Cells[offset, 1, offset, 4])
                {
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Cyan);
                }

                offset++;
                using (var range = ws.Cells[offset, 1, offset, headerLimit])
                {
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Yellow);
                }

                // Header row of the table; columns D, L and N stay empty as spacers.
                int headerOffset = offset;
                ws.Cells[offset, 1].Value = "Cable tipo";
                ws.Cells[offset, 2].Value = "Cant. TC";
                ws.Cells[offset, 3].Value = "Largo aprox. (m)";
                ws.Cells[offset, 5].Value = "Ok";
                ws.Cells[offset, 6].Value = "< 20%";
                ws.Cells[offset, 7].Value = "< 50%";
                ws.Cells[offset, 8].Value = ">= 50%";
                ws.Cells[offset, 9].Value = "Falt.";
                ws.Cells[offset, 10].Value = "S/Comu.";
                ws.Cells[offset, 11].Value = "Golpeado";
                ws.Cells[offset, 13].Value = "p/Cambio";
                ws.Cells[offset, headerLimit].Value = "Tot. cant";

                int beginOffsetCableByType = offset + 1;

                // int.Parse needs every CableName to be numeric, as AddPlant makes them from
                // PhysicalNumber, and sorts 2 before 10, unlike a string sort.
                var cables = cableInfoList.OrderBy(o => int.Parse(o.CableName)).ToList();
                // For silos, cables with the same thermocouple count collapse into one row.
                // GroupBy keeps groups in the order their first members appear, so the rows stay
                // sorted by lowest cable number.
                var cableList = plant.IsSilo
                    ? cables.GroupBy(cable => cable.TCCount, cable => cable, (key, g) =>
                    {
                        var orderedCable = g.OrderBy(o => int.Parse(o.CableName));
                        var firstByCount = orderedCable.First();
                        // The name spans the group's lowest and highest numbers: cables 3, 5 and 9
                        // with 12 thermocouples become "3-9", even if cable 4 sits in another
                        // group.
                        string cableName = g.Count() > 1 ? $"{firstByCount.CableName}-{orderedCable.Last().CableName}" : firstByCount.CableName;
                        return new ByCableType
                        {
                            TCCount = key,
                            CableName = cableName,
                            Length = firstByCount.Length,
                            Ok = g.Sum(o => o.Ok),
                            LessThanFirstLimit = g.Sum(o => o.LessThanFirstLimit),
                            LessThanSecondLimit = g.Sum(o => o.LessThanSecondLimit),
                            MoreThanSecondLimit = g.Sum(o => o.MoreThanSecondLimit),
                            Fail = g.Sum(o => o.Fail),
                            CommFail = g.Sum(o => o.CommFail),
                            Stroked = g.Sum(o => o.Stroked),
                            FailInfoRanges = g.First().FailInfoRanges,
                        };
                    }).ToList()
                    : cables;

                cableList.ForEach(cable =>
                {
                    ws.Cells[++offset, 1].Value = cable.CableName;
                    ws.Cells[offset, 2].Value = cable.TCCount;
                    ws.Cells[offset, 3].Value = cable.Length;

                    ws.Cells[offset, 5].Value = cable.Ok;
                    ws.Cells[offset, 6].Value = cable.LessThanFirstLimit;
                    ws.Cells[offset, 7].Value = cable.LessThanSecondLimit;
                    ws.Cells[offset, 8].Value = cable.MoreThanSecondLimit;
                    ws.Cells[offset, 9].Value = cable.Fail;
                    ws.Cells[offset, 10].Value = cable.CommFail;
                    ws.Cells[offset, 11].Value = cable.Stroked;
                    // The row total in O is a live formula over columns E to K; Address has no
                    // sheet name, as the cells are on this sheet.
                    ws.Cells[offset, headerLimit].Formula = $"SUM({ws.Cells[offset, 5, offset, 11].Address})";
                });

                using (var range = ws.Cells[headerOffset, 1, offset, headerLimit])
                {
                    range.Style.Border.BorderAround(ExcelBorderStyle.Thin);
                    range.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                }
                using (var range = ws.Cells[headerOffset, 1, offset, 2])
                {
                    range.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                }
                using (var range = ws.Cells[headerOffset, 5, offset, 11])
                {
                    range.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                    range.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                }

                using (var range = ws.Cells[headerOffset, headerLimit, offset, headerLimit])
                {
                    range.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                    range.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                }

                offset++;
                ws.Cells[offset, 4].Value = "Total";

                // Totals sum the ungrouped list, which gives the same figures as the grouped rows
                // above.
                ws.Cells[offset, 5].Value = cableInfoList.Sum(o => o.Ok);
                ws.Cells[offset, 6].Value = cableInfoList.Sum(o => o.LessThanFirstLimit);
                ws.Cells[offset, 7].Value = cableInfoList.Sum(o => o.LessThanSecondLimit);
                ws.Cells[offset, 8].Value = cableInfoList.Sum(o => o.MoreThanSecondLimit);
                ws.Cells[offset, 9].Value = cableInfoList.Sum(o => o.Fail);
                ws.Cells[offset, 10].Value = cableInfoList.Sum(o => o.CommFail);
                ws.Cells[offset, 11].Value = cableInfoList.Sum(o => o.Stroked);

                // All entries of a plant share one range list, holding every p/Cambio row of its
                // rafters; First throws for a plant with no cables.
                string rangeFormula = string.Join(", ", cableInfoList.First().FailInfoRanges.ToArray());
                // COUNTA counts the non-empty cells in those rows of the resistance sheets, that
                // is the X marks, one per cable to change per rafter.
                ws.Cells[offset, 13].Formula = $"COUNTA({rangeFormula})";

                // Sums the O totals of the cable rows, which run from the row after the header to
                // the row above this one.
                ws.Cells[offset, headerLimit].Formula = $"SUM({ws.Cells[beginOffsetCableByType, headerLimit, offset - 1, headerLimit].Address})";

                using (var range = ws.Cells[offset, 4, offset, 11])
                {
                    SetLRBStyle(range);
                }
                using (var range = ws.Cells[offset, 13, offset, 14])
                {
                    SetLRBStyle(range);
                }
                using (var range = ws.Cells[offset, headerLimit, offset, headerLimit])
                {
                    SetLRBStyle(range);
                }

                // Thick frame from the plant-name row down to the totals row.
                using (var range = ws.Cells[rangeBegin, 1, offset, headerLimit])
                {
                    range.Style.Border.BorderAround(ExcelBorderStyle.Thick);
                }

                // The magenta fill on O starts at rangeBegin + 2, the first cable row, and runs
                // through the totals row.
                using (var range = ws.Cells[rangeBegin + 2, headerLimit, offset, headerLimit])
                {
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Magenta);
                }

            });
        }

        /// <summary>
        /// Left, right and bottom borders only; the top edge comes from the bottom borders already
        /// set over the table above.
        /// </summary>
        private static void SetLRBStyle(ExcelRange range)
        {
            range.Style.Border.Left.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Right.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
        }

        /// <summary>
        /// Adds a "Leyendas" sheet to each workbook, explaining the fills, failure symbols and font
        /// styles that SetThermocouple uses. The symbols are written here as literals, so they must
        /// follow the order and spacing of _failTem and _failRes.
        /// </summary>
        public static void AddLegends(ExcelPackage packTem, ExcelPackage packRes)
        {
            var wsTem = packTem.Workbook.Worksheets.Add("Leyendas");
            wsTem.TabColor = Color.Magenta;
            wsTem.Column(2).Width = 5;

            string[] infoTemp = new[] { "Sin grano", "Con grano", "Sin medición" };
            // Same order as infoTemp, matching SetThermocouple's fills: white for empty, yellow
            // for grain, gray for NH and failures.
            Color[] colors = new[] { Color.White, _colorYellow, _colorGray };

            using (var range = wsTem.Cells[1, 2])
            {
                range.Value = "Significado de colores y símbolos";
                range.Style.Font.Size = 14;
                range.Style.Font.Bold = true;
                range.Style.Font.UnderLine = true;
            }

            var offset = 3;
            using (var range = wsTem.Cells[offset++, 2])
            {
                range.Value = "Fondo:";
                range.Style.Font.Bold = true;
            }

            // The three swatches fill rows 4 to 6, colour in column B and text in C; i - offset
            // indexes both arrays.
            for (int i = offset; i < offset + 3; i++)
            {
                using (var range = wsTem.Cells[i, 2])
                {
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(colors[i - offset]);
                }
                using (var range = wsTem.Cells[i, 3])
                {
                    range.Value = infoTemp[i - offset];
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                }
            }

            // After the loop offset is still 4, so adding 4 leaves row 7 blank and puts the
            // failure heading at row 8, with its entries in rows 9 to 14.
            offset += 4;
            using (var range = wsTem.Cells[offset++, 2])
            {
                range.Value = "Indicaciones de falla:";
                range.Style.Font.Bold = true;
            }
            wsTem.Cells[offset, 2].Value = "::";
            wsTem.Cells[offset++, 3].Value = "Mal retorno";
            wsTem.Cells[offset, 2].Value = "--";
            wsTem.Cells[offset++, 3].Value = "Mala resistencia (Termocupla abierta)";
            wsTem.Cells[offset, 2].Value = "xx";
            wsTem.Cells[offset++, 3].Value = "Mala temperatura";
            wsTem.Cells[offset, 2].Value = "**";
            wsTem.Cells[offset++, 3].Value = "Mala estabilización";
            wsTem.Cells[offset, 2].Value = "tt";
            wsTem.Cells[offset++, 3].Value = "Termocupla no responde";
            wsTem.Cells[offset, 2].Value = "NH";
            wsTem.Cells[offset++, 3].Value = "MID no habilitada";
            
            // Leaves row 15 blank; the font-colour heading goes at 16 and its four samples at 17
            // to 20.
            offset++;
            using (var range = wsTem.Cells[offset++, 2])
            {
                range.Value = "Colores de temperaturas:";
                range.Style.Font.Bold = true;
            }
            
            // The samples repeat SetThermocouple's font styles from normal up to above the top.
            wsTem.Cells[offset, 2].Value = "00";
            wsTem.Cells[offset++, 3].Value = "(normal) Temperatura ok";
            using (var range = wsTem.Cells[offset, 2])
            {
                range.Value = "00";
                range.Style.Font.Bold = true;
                range.Style.Font.Color.SetColor(_colorViolet);
            }
            wsTem.Cells[offset++, 3].Value = "Temperatura entre máxima y la misma menos 5°C";
            using (var range = wsTem.Cells[offset, 2])
            {
                range.Value = "00";
                range.Style.Font.Color.SetColor(_colorViolet);
            }
            wsTem.Cells[offset++, 3].Value = "Temperatura inferior a la máxima, pero con incremento significativo en los últimos 10 días";
            using (var range = wsTem.Cells[offset, 2])
            {
                range.Value = "00";
                range.Style.Font.Bold = true;
                range.Style.Font.UnderLine = true;
                range.Style.Font.Color.SetColor(Color.Red);
            }
            wsTem.Cells[offset++, 3].Value = "Supera la temperatura máxima";

            // The resistance legend uses the same layout and rows as the temperature one.
            var wsRes = packRes.Workbook.Worksheets.Add("Leyendas");
            wsRes.TabColor = Color.Magenta;
            wsRes.Column(2).Width = 5;

            string[] infoRes = new[] { "Resistencias dentro de los valores normales", "Resistencias con diferencia menor a 0 o mayor a 15", "Resistencias en falla o diferencia mayor a 0 y menor a 7" };
            Color[] colours = new[] { Color.White, _colorYellow, _colorGray };

            using (var range = wsRes.Cells[1, 2])
            {
                range.Value = "Significado de colores y símbolos";
                range.Style.Font.Size = 14;
                range.Style.Font.Bold = true;
                range.Style.Font.UnderLine = true;
            }

            offset = 3;
            using (var range = wsRes.Cells[offset++, 2])
            {
                range.Value = "Fondo en detalle de resistencias:";
                range.Style.Font.Bold = true;
            }

            for (int i = offset; i < offset + 3; i++)
            {
                using (var range = wsRes.Cells[i, 2])
                {
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(colours[i - offset]);
                }
                using (var range = wsRes.Cells[i, 3])
                {
                    range.Value = infoRes[i - offset];
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                }
            }

            offset += 4;
            using (var range = wsRes.Cells[offset++, 2])
            {
                range.Value = "Indicaciones de falla:";
                range.Style.Font.Bold = true;
            }
            // Must match _failRes entry for entry, since these strings are what the resistance
            // cells show.
            wsRes.Cells[offset, 2].Value = "::::";
            wsRes.Cells[offset++, 3].Value = "Error en retorno";
            wsRes.Cells[offset, 2].Value = "----";
            wsRes.Cells[offset++, 3].Value = "Termocupla abierta";
            wsRes.Cells[offset, 2].Value = "xxxx";
            wsRes.Cells[offset++, 3].Value = "Error en temperatura";
            wsRes.Cells[offset, 2].Value = "****";
            wsRes.Cells[offset++, 3].Value = "Error en estabilización";
            wsRes.Cells[offset, 2].Value = "tttt";
            wsRes.Cells[offset++, 3].Value = "Problema de comunicación";
            wsRes.Cells[offset, 2].Value = " NH ";
            wsRes.Cells[offset++, 3].Value = "MID no habilitada";
        }

        /// <summary>
        /// Convert throws FormatException on an invalid base64 string. Passing true to FromStream
        /// tells GDI+ to use any colour management data embedded in the image.
        /// </summary>
        public static Image Base64ToImage(string base64String)
        {
            byte[] imageBytes = Convert.FromBase64String(base64String);
            // GDI+ can need the source stream for the image's lifetime, so it is left open.
            var ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
            return Image.FromStream(ms, true);
        }        

        /// <summary>
        /// Returns how many whole segments of Lengths end before the 1-based position index, which
        /// is the 0-based cable holding it. A segment's last position stays in that segment: with
        /// Lengths {10, 10}, index 10 gives 0 and 11 gives 1, and an index past the total gives
        /// Lengths.Count.
        /// </summary>
        public static int GetLongSiloOffsetCount(Rafter rafter, int index)
        {
            var offset = 0;
            var acum = 0;
            for (int i = 0; i < rafter.Lengths.Count; i++)
            {
                int length = rafter.Lengths[i];
                if (index <= length + acum)
                {
                    break;
                }
                else
                {
                    offset++;
                    acum += length;
                    continue;
                }
            }
            return offset;
        }

        /// <summary>
        /// True only when index is the last position of some segment; with Lengths {10, 10}, that
        /// is 10 and 20.
        /// </summary>
        public static bool GetLongSiloOffsetFix(Rafter rafter, int index)
        {
            var acum = 0;
            foreach (var length in rafter.Lengths)
            {
                acum += length;
                if (index == acum) return true;
            }
            return false;
        }

        /// <summary>
        /// This returns the summed length of the segments before index, not a count. The boundary
        /// is exclusive, unlike GetLongSiloOffsetCount. With Lengths {10, 10}, index 10 gives 10
        /// and index 9 gives 0.
        /// </summary>
        public static int GetLongSiloOffsetAcum(Rafter rafter, int index)
        {
            var acum = 0;
            for (int i = 0; i < rafter.Lengths.Count; i++)
            {
                int length = rafter.Lengths[i];
                if (index < length + acum)
                {
                    break;
                }
                else
                {
                    acum += length;
                    continue;
                }
            }
            return acum;
        }

        /// <summary>
        /// Sets widths and centring on the first 100 columns only; a non-silo row long enough to
        /// pass column 100 keeps the default width and alignment there.
        /// </summary>
        public static void SetColumnsFormat(ExcelWorksheet ws, bool temperature)
        {
            for (int i = 0; i < 100; i++)
            {
                ws.Column(i + 1).Width = temperature ? 5.5 : 8;
                ws.Column(i + 1).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            }
        }
    }
}
