/*
 * Edits the chart XML of EPPlus charts to add styling. SetSeriesStyle gives one line series a
 * solid color and an optional width. SetDataPointStyle colors one slice of a 3D pie and, for black
 * slices, adds a gray percent label. ToHex supplies the RGB text that both methods use. Both style
 * methods create nodes in the chart's own XmlDocument, using the c and a namespace URIs looked up
 * from the drawing's namespace manager. They then append those nodes to an existing c:ser element.
 */
using System;
using System.Drawing;
using OfficeOpenXml.Drawing.Chart;
using System.Globalization;

namespace ReportsLibrary {
    public static class ExcelExtension {
        public static void SetSeriesStyle(
            this ExcelLineChart chart, ExcelChartSerie series, Color color, decimal? thickness = null)
        {
            // A null thickness compares as false here, so null passes and only means no width is
            // written; zero is allowed.
            if(thickness < 0)
                throw new ArgumentOutOfRangeException("thickness");
            
            // i ends as the series' zero-based position in chart.Series, matched with ==. An
            // unknown series throws before any XML is touched.
            int i = 0;
            var found = false;
            foreach(ExcelChartSerie s in chart.Series)
            {
                if(s == series)
                {
                    found = true;
                    break;
                }   
                i++;
            }
            if(!found)
                throw new InvalidOperationException("series not found.");
            
            var ns = chart.WorkSheet.Drawings.NameSpaceManager;
            var cNS = ns.LookupNamespace("c");
            var aNS = ns.LookupNamespace("a");
            
            // The lookup expects the series' c:idx value to equal its position in chart.Series. If
            // no c:ser matches, ser is null and the final AppendChild throws
            // NullReferenceException, leaving the new nodes unattached.
            var ser = chart.ChartXml.SelectSingleNode(
                "c:chartSpace/c:chart/c:plotArea/c:lineChart/c:ser[c:idx[@val='"
                + i.ToString(CultureInfo.InvariantCulture)
                + "']]", ns);
            
            var doc = chart.ChartXml;
            var spPr = doc.CreateElement("c:spPr", cNS);
            var ln = spPr.AppendChild(doc.CreateElement("a:ln", aNS));
            if(thickness.HasValue)
            {
                // Width is written in EMUs, rounded to a whole number: a thickness of 2.5 points
                // gives 2.5 × 12700 = 31750. The round cap is only added together with an explicit
                // width.
                ln.Attributes.Append(doc.CreateAttribute("w")).Value
                    = Math.Round(
                        thickness.Value * 12700)
                        .ToString(CultureInfo.InvariantCulture); // A:1pt == 12700
                ln.Attributes.Append(doc.CreateAttribute("cap")).Value = "rnd";
            }
            var fill = ln.AppendChild(doc.CreateElement("a:solidFill", aNS));
            var srgbClr = fill.AppendChild(doc.CreateElement("a:srgbClr", aNS));
            // ToHex returns "#RRGGBB" and Substring(1) drops the '#', so Color.Red is written as
            // FF0000.
            srgbClr.Attributes.Append(doc.CreateAttribute("val")).Value = ToHex(color).Substring(1);
            
            // spPr becomes the last child of the matched c:ser node.
            ser.AppendChild(spPr);
        }
        
        public static void SetDataPointStyle(
            this ExcelPieChart chart, int dataPointIndex, Color color, bool showVal = false)
        {
            var ns = chart.WorkSheet.Drawings.NameSpaceManager;
            var cNS = ns.LookupNamespace("c");
            var aNS = ns.LookupNamespace("a");
            
            // Only the first c:ser under a pie3DChart is styled. A chart without one gives null
            // here, and the later AppendChild throws.
            var ser = chart.ChartXml.SelectSingleNode(
                "c:chartSpace/c:chart/c:plotArea/c:pie3DChart/c:ser", ns);
            var doc = chart.ChartXml;
            
            // dPt carries the point index and a solid fill, so the override applies only to the
            // slice at dataPointIndex.
            var dPt = doc.CreateElement("c:dPt", cNS);
            var idx = dPt.AppendChild(doc.CreateElement("c:idx", cNS));
            idx.Attributes.Append(doc.CreateAttribute("val")).Value
                = dataPointIndex.ToString(CultureInfo.InvariantCulture);
            ser.AppendChild(dPt);
            
            var spPr = doc.CreateElement("c:spPr", cNS);
            var fill = spPr.AppendChild(doc.CreateElement("a:solidFill", aNS));
            var srgbClr = fill.AppendChild(doc.CreateElement("a:srgbClr", aNS));
            srgbClr.Attributes.Append(doc.CreateAttribute("val")).Value = ToHex(color).Substring(1);
            dPt.AppendChild(spPr);
            
            // Seems like I have to specify every element (c:showVal for example) even though it uses default value.
            if(color == Color.Black) {
                // Builds one c:dLbl for this point with gray 808080 text, percent shown and the
                // value shown per showVal. It is followed by series-level flags with the same show
                // settings plus leader lines off.
                var dLbls = doc.CreateElement("c:dLbls", cNS);
                var dLbl = dLbls.AppendChild(doc.CreateElement("c:dLbl", cNS));
                var dLblIdx = dLbl.AppendChild(doc.CreateElement("c:idx", cNS));
                dLblIdx.Attributes.Append(doc.CreateAttribute("val")).Value
                    = dataPointIndex.ToString(CultureInfo.InvariantCulture);
                var dLblTxPr = dLbl.AppendChild(doc.CreateElement("c:txPr", cNS));
                dLblTxPr.AppendChild(doc.CreateElement("a:bodyPr", aNS));
                dLblTxPr.AppendChild(doc.CreateElement("a:lstStyle", aNS));
                var dLblP = dLblTxPr.AppendChild(doc.CreateElement("a:p", aNS));
                var dLblPPr = dLblP.AppendChild(doc.CreateElement("a:pPr", aNS));
                var dLblDefRPr = dLblPPr.AppendChild(doc.CreateElement("a:defRPr", aNS));
                var dLblFill = dLblDefRPr.AppendChild(doc.CreateElement("a:solidFill", aNS));
                var dLblSrgbClrT = dLblFill.AppendChild(doc.CreateElement("a:srgbClr", aNS));
                dLblSrgbClrT.Attributes.Append(doc.CreateAttribute("val")).Value = "808080";
                var dLblendParaRPr = dLblP.AppendChild(doc.CreateElement("a:endParaRPr", aNS));
                dLblendParaRPr.Attributes.Append(doc.CreateAttribute("lang")).Value = "en-US";

                var dLblshowLegendKey = dLbl.AppendChild(doc.CreateElement("c:showLegendKey", cNS));
                dLblshowLegendKey.Attributes.Append(doc.CreateAttribute("val")).Value = "0";
                var dLblshowVal = dLbl.AppendChild(doc.CreateElement("c:showVal", cNS));
                dLblshowVal.Attributes.Append(doc.CreateAttribute("val")).Value = showVal ? "1" : "0";
                var dLblshowCatName = dLbl.AppendChild(doc.CreateElement("c:showCatName", cNS));
                dLblshowCatName.Attributes.Append(doc.CreateAttribute("val")).Value = "0";
                var dLblshowSerName = dLbl.AppendChild(doc.CreateElement("c:showSerName", cNS));
                dLblshowSerName.Attributes.Append(doc.CreateAttribute("val")).Value = "0";
                var dLblshowPercent = dLbl.AppendChild(doc.CreateElement("c:showPercent", cNS));
                dLblshowPercent.Attributes.Append(doc.CreateAttribute("val")).Value = "1";
                var dLblshowBubbleSize = dLbl.AppendChild(doc.CreateElement("c:showBubbleSize", cNS));
                dLblshowBubbleSize.Attributes.Append(doc.CreateAttribute("val")).Value = "0";
                
                var showLegendKey = dLbls.AppendChild(doc.CreateElement("c:showLegendKey", cNS));
                showLegendKey.Attributes.Append(doc.CreateAttribute("val")).Value = "0";
                var showVall = dLbls.AppendChild(doc.CreateElement("c:showVal", cNS));
                showVall.Attributes.Append(doc.CreateAttribute("val")).Value = showVal ? "1" : "0";
                var showCatName = dLbls.AppendChild(doc.CreateElement("c:showCatName", cNS));
                showCatName.Attributes.Append(doc.CreateAttribute("val")).Value = "0";
                var showSerName = dLbls.AppendChild(doc.CreateElement("c:showSerName", cNS));
                showSerName.Attributes.Append(doc.CreateAttribute("val")).Value = "0";
                var showPercent = dLbls.AppendChild(doc.CreateElement("c:showPercent", cNS));
                showPercent.Attributes.Append(doc.CreateAttribute("val")).Value = "1";
                var showBubbleSize = dLbls.AppendChild(doc.CreateElement("c:showBubbleSize", cNS));
                showBubbleSize.Attributes.Append(doc.CreateAttribute("val")).Value = "0";
                var showLeaderLines = dLbls.AppendChild(doc.CreateElement("c:showLeaderLines", cNS));
                showLeaderLines.Attributes.Append(doc.CreateAttribute("val")).Value = "0";
                
                ser.AppendChild(dLbls);
            }
        }

        /// <summary>
        /// Alpha is dropped and each channel becomes two uppercase hex digits, so R=10, G=200,
        /// B=255 gives "#0AC8FF".
        /// </summary>
        public static string ToHex(this Color c) => "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
    }
}
