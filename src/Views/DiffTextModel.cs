/*
 * Holds what DiffPane.Compare reads: the sheet name, whether a third file takes part, the fill
 * marking missing rows or columns, and each file's cell.
 */
using System.Drawing;

namespace ExcelDiffTool.Views
{
    /// <summary>
    /// 差分画面に表示するブロックの各ファイルのセル
    /// </summary>
    public class DiffTextModel
    {
        public string SheetName { get; set; }
        public bool ThreeWay { get; set; }
        /// <summary>
        /// ファイルに行・列が存在しないセルの色
        /// </summary>
        public Color DelColor { get; set; }
        public DiffDataFile File1 { get; set; }
        public DiffDataFile File2 { get; set; }
        public DiffDataFile File3 { get; set; }
    }
}
