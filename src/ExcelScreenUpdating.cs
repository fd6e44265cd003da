using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelDiffTool
{
    /// <summary>
    /// using の間だけ Excel の画面更新を止めます。
    /// </summary>
    public class ExcelScreenUpdating : IDisposable
    {
        private Excel.Application excel;
        private bool screenUpdating;

        public ExcelScreenUpdating(Excel.Application excel)
        {
            this.excel = excel;
            // The previous value is restored, so nested uses leave updating off until the outermost ends.
            this.screenUpdating = excel.ScreenUpdating;
            excel.ScreenUpdating = false;
        }

        public void Dispose()
        {
            this.excel.ScreenUpdating = this.screenUpdating;
        }
    }
}
