/*
 * Resolves a project file entry to a worksheet, by sheet name for book-wide entries or through
 * Excel navigation for other area types.
 */
using ExcelDiffCmn.Enums;
using ExcelDiffCmn.Models;
using ExcelDiffTool.Extentions;
using ExcelDiffTool.Models;
using Microsoft.Office.Interop.Excel;

namespace ExcelDiff.Models
{
    /// <summary>
    /// ProjectFileModelの拡張メソッド。
    /// </summary>
    static class ProjectFileModelExtentions
    {
        /// <summary>
        /// シートを取得。
        /// </summary>
        /// <param name="fileModel">対象シート。</param>
        /// <param name="book">対象ブック</param>
        public static _Worksheet GetSheet( this ProjectFileModel fileModel, Workbook book )
        {
            var app = book.Application;
            if( fileModel.AreaType == AreaType.Book ) {
                return book.Worksheets[fileModel.AreaName] as _Worksheet;
            } else {
                // Goto moves the application's selection, so the active sheet and selection change
                // as a side effect before ActiveSheet is read.
                app.Goto(fileModel.AreaName);
                return app.ActiveSheet as _Worksheet;
            }
        }
    }
}
