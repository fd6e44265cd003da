/*
 * Captures one cell of one file for the diff pane: its value as text and its interior fill colour,
 * both read once at construction.
 */
using System;
using System.Drawing;
using ExcelDiffTool.Extentions;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelDiffTool.Views
{
    /// <summary>
    /// ブロック内の 1 ファイル分のセル (値と塗りつぶしの色)
    /// </summary>
    public class DiffDataFile
    {
        public string Text { get; private set; }
        public Color Color { get; private set; }

        public DiffDataFile(Excel.Range cell)
        {
            this.Text = Convert.ToString((object)cell.Value);
            this.Color = cell.GetInteriorColor();
        }
    }
}
