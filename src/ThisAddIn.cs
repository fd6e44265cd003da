/*
 * Connects Excel's workbook and sheet events to the ribbon and keeps the manager of open result
 * books. Excel raises no event after a book has closed, so a close request is checked at the next
 * idle time and turned into WorkbookClosed only if the book has really gone. That event then drops
 * the book from the manager and rebinds the ribbon to the book that remains active, or to none.
 */
using ExcelDiffTool.Models;
using System;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelDiffTool
{
    public partial class ThisAddIn
    {
        /// <summary>
        /// 開いている比較結果ブックの管理
        /// </summary>
        internal ResultBookManager bookManager = new ResultBookManager();

        /// <summary>
        /// ブックが閉じられた後に発生します。
        /// </summary>
        public event EventHandler<WorkbookClosedEventArgs> WorkbookClosed;

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            this.Application.WorkbookActivate += Application_WorkbookActivate;
            this.Application.SheetActivate += Application_SheetActivate;
            this.Application.WorkbookBeforeClose += Application_WorkbookBeforeClose;
            this.WorkbookClosed += ThisAddIn_WorkbookClosed;
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            // Settings are saved once, when the add-in shuts down.
            Properties.Settings.Default.Save();
        }

        private void Application_WorkbookActivate(Excel.Workbook Wb)
        {
            Globals.Ribbons.Ribbon1.SetBook(Wb);
        }

        private void Application_SheetActivate(object Sh)
        {
            // For a sheet that is not a worksheet, such as a chart sheet, the ribbon is given
            // null.
            Globals.Ribbons.Ribbon1.SetSheet(Sh as Excel._Worksheet);
        }

        private void Application_WorkbookBeforeClose(Excel.Workbook Wb, ref bool Cancel)
        {
            // Excelには閉じた後のイベントがないので、アイドル時にまだ開いているかを確認する
            string name = Wb.Name;
            EventHandler idle = null;
            idle = (s, e) =>
            {
                System.Windows.Forms.Application.Idle -= idle;
                // If the close was cancelled, the book is still listed and no event is raised;
                // names must match exactly.
                if (!this.Application.Workbooks.Cast<Excel.Workbook>().Any(a => a.Name == name))
                {
                    this.WorkbookClosed?.Invoke(this, new WorkbookClosedEventArgs(name));
                }
            };
            System.Windows.Forms.Application.Idle += idle;
        }

        private void ThisAddIn_WorkbookClosed(object sender, WorkbookClosedEventArgs e)
        {
            // The book's entry goes first, then the ribbon is bound to the active book or, with
            // none open, to null.
            this.bookManager.Remove(e.Name);
            // 閉じたブックに結び付いたままにしない
            Globals.Ribbons.Ribbon1.SetBook(this.Application.Workbooks.Count > 0 ? this.Application.ActiveWorkbook : null);
        }

        #region VSTO で生成されたコード

        /// <summary>
        /// デザイナーのサポートに必要なメソッドです。
        /// このメソッドの内容をコード エディターで変更しないでください。
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
