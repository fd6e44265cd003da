/*
 * Opens the source workbook behind a diff result cell and moves the Excel cursor to that cell's
 * original row and column. Goto resolves the file and position from the result cell, then calls
 * GetBook to find or open the workbook.
 */
namespace ExcelDiffTool
{
    using ExcelDiff.Models;
    using ExcelDiffTool.Extentions;
    using ExcelDiffTool.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Xl = Microsoft.Office.Interop.Excel;

    internal class OriginalBookManager
    {
        public void Goto(ResultCell target)
        {
            ResultSheet resultSheet = target.resultSheet;
            int fileIdx = target.GetFileIndex();
            var projectFile = resultSheet.GetProjectPageModel().GetProjectPageFile(fileIdx);
            int row = target.GetOrgRow();
            int column = target.GetOrgColumn();
            Xl.Workbook wb = this.GetBook(projectFile.FileName);
            wb.Activate();
            Xl.Application app = wb.Application;
            Xl._Worksheet ws = projectFile.GetSheet(wb);
            app.Goto(ws.Cells[row, column], false);
            app.Activate();
        }

        /// <summary>
        /// Holds only the Excel instances that GetBook started; workbooks opened in other Excel
        /// windows are not found.
        /// </summary>
        private List<Xl.Application> excels = new List<Xl.Application>();
        public Xl.Workbook GetBook(string fileName)
        {
            // The match is an exact string comparison against the workbook's full path.
            var wb = this.excels.SelectMany(a => a.Workbooks.Cast<Xl.Workbook>()).Where(b => b.FullName == fileName).FirstOrDefault();
            if (wb != null) { return wb; }
            // A workbook not found opens in a new visible Excel instance, which is kept for later
            // lookups.
            Xl.Application app = new Xl.Application();
            app.Visible = true;
            this.excels.Add(app);
            return app.Workbooks.Open(fileName);
        }
    }
}
