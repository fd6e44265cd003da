/*
 * Reads the fill colors of a worksheet range by exporting it as Excel XML Spreadsheet markup and
 * walking that XML. The private helper fetches the XML, briefly writing a value into the range's
 * first item when the extension reports blank top rows and clearing it afterwards. The public
 * method then follows each table's rows and cells, resolves each cell's style to its interior
 * color, and returns one ResultCell per colored cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.XPath;
using Excel = Microsoft.Office.Interop.Excel;
using System.Xml;
using System.Drawing;
using ExcelDiffCmn.Extentions;
using ExcelDiffTool.Models;

namespace ExcelDiffTool
{
    public class CellColorList
    {
        /// <summary>
        /// Namespace URIs are bound to the prefixes "ss" and "html" for every XPath query below.
        /// </summary>
        private const string nsSs = "urn:schemas-microsoft-com:office:spreadsheet";
        private const string nsHtml = "http://www.w3.org/TR/REC-html40";

        /// <summary>
        /// Row and column numbers are relative to the exported table, so 1,1 is the top-left cell
        /// of target.
        /// </summary>
        public static ResultCell[] GetCellColors(Excel.Range target, ResultSheet resultSheet)
        {
            var cellColorList = new List<ResultCell>();

            var doc = getXPathDocument(target);

            var navigator = doc.CreateNavigator();
            var namespaces = new XmlNamespaceManager(navigator.NameTable);
            namespaces.AddNamespace("ss", nsSs);
            namespaces.AddNamespace("html", nsHtml);

            var exp = navigator.Compile(@"/ss:Workbook/ss:Worksheet/ss:Table");
            exp.SetContext(namespaces);

            foreach (var table in (navigator.Evaluate(exp) as XPathNodeIterator).OfType<XPathNavigator>())
            {
                // Rows without an Index attribute follow the previous row, so a row with Index 5
                // followed by a bare row gives 5 then 6.
                int rowIndex = 1;
                foreach (var row in table.Select(@"ss:Row", namespaces).OfType<XPathNavigator>())
                {
                    int rowIndexTemp;
                    // An Index of zero or an unparsable one leaves the running counter in place.
                    if (int.TryParse(row.GetAttribute("Index", nsSs), out rowIndexTemp) && rowIndexTemp != 0)
                    {
                        rowIndex = rowIndexTemp;
                    }

                    int colIndex = 1;
                    foreach (var cell in row.Select(@"ss:Cell", namespaces).OfType<XPathNavigator>())
                    {
                        int colIndexTemp;
                        // Cell Index works like row Index: it jumps the column, and later bare
                        // cells count on from it.
                        if (int.TryParse(cell.GetAttribute("Index", nsSs), out colIndexTemp))
                        {
                            colIndex = colIndexTemp;
                        }

                        var styleId = cell.GetAttribute("StyleID", nsSs);
                        // The style is looked up anywhere in the document by its ID, then its
                        // Interior child is taken.
                        var interior = navigator.SelectSingleNode($"//ss:Style[@ss:ID='{styleId}']", namespaces)?.SelectSingleNode(@"ss:Interior", namespaces);
                        var color = interior?.GetAttribute("Color", nsSs);
                        // Cells whose style has no interior color are skipped but still advance
                        // the column.
                        if (!string.IsNullOrEmpty(color))
                        {
                            // The color string is parsed with ColorTranslator.FromHtml, for
                            // example "#FFFF00" as yellow.
                            cellColorList.Add(new ResultCell(rowIndex, colIndex, resultSheet, ColorTranslator.FromHtml(color)));
                        }

                        colIndex++;
                    }
                    rowIndex++;
                }
            }

            return cellColorList.ToArray();
        }
        private static XPathDocument getXPathDocument(Excel.Range target)
        {
            var appRef = target.Application;
            var vals = target.Value as object[,];
            var topBlankRowCount = vals.GetBlankTopRow();
            var isBlankTopRow = false;
            var rangeDefault = target._Default[1];

            // Events are switched off around each write so worksheet event handlers do not run,
            // and the earlier setting is restored.
            if (topBlankRowCount > 0)
            {
                isBlankTopRow = true;
                var bEventsEnabled = appRef.EnableEvents;
                appRef.EnableEvents = false;
                rangeDefault.Value = 1;
                appRef.EnableEvents = bEventsEnabled;
            }

            // The XML is read while the temporary value is present, and the value is cleared only
            // after parsing.
            var xmlDoc = target.get_Value(Excel.XlRangeValueDataType.xlRangeValueXMLSpreadsheet);
            var doc = new XPathDocument(new MemoryStream(Encoding.UTF8.GetBytes(xmlDoc)));

            if (isBlankTopRow)
            {
                var bEventsEnabled = appRef.EnableEvents;
                appRef.EnableEvents = false;
                rangeDefault.Value = null;
                appRef.EnableEvents = bEventsEnabled;
            }

            return doc;
        }
    }

}
