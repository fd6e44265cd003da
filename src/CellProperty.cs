/*
 * Snapshots an Excel range's values, font color and interior color so that Restore can write them
 * back and reselect the range. A multi-cell range also keeps one child snapshot per cell, each
 * holding only colors. Values come back from the parent's two-dimensional array.
 */
namespace ExcelDiffTool
{
    using ExcelDiffTool.Extentions;
    using System.Linq;
    using Xl = Microsoft.Office.Interop.Excel;

    internal class CellProperty
    {
        public Xl.Range Cell { get; set; }
        public object[,] Value { get; set; }
        public object FontColor { get; set; }
        public object InteriorColor { get; set; }
        /// <summary>
        /// Set only for ranges of more than one cell; it holds per-cell colors that a single
        /// range-level color cannot express when the cells differ.
        /// </summary>
        public CellProperty[] Items { get; set; }

        /// <summary>
        /// Child snapshots pass false so that values are read once, by the parent.
        /// </summary>
        public CellProperty(Xl.Range cell, bool valueFlag = true)
        {
            this.Cell = cell;
            if (valueFlag)
            {
                this.Value = cell.GetObjectValue();
            }
            this.FontColor = cell.Font.Color;
            this.InteriorColor = cell.Interior.Color;
            if (cell.Count > 1)
            {
                this.Items = cell.Cast<Xl.Range>().Select(a => new CellProperty(a, false)).ToArray();
            }
        }
        /// <summary>
        /// セルを元に戻す
        /// </summary>
        public void Restore(bool selectFlag = true)
        {
            // Value is null for child snapshots, so they restore colors only.
            if (this.Value != null)
            {
                this.Cell.SetObjectValue(this.Value);
            }
            this.Cell.Font.Color = this.FontColor;
            this.Cell.Interior.Color = this.InteriorColor;
            if (this.Items != null)
            {
                this.Items.ToList().ForEach(a => a.Restore(false));
            }
            // Only the top-level call selects; the children pass false, so the selection happens
            // once, after every cell is restored.
            if (selectFlag)
            {
                // Events are turned on before the sheet and cell are selected.
                this.Cell.Application.EnableEvents = true;
                this.Cell.Worksheet.Select();
                this.Cell.Select();
            }
        }
    }
}
