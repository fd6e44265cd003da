/*
 * Shows the wait cursor until Dispose, then restores the cursor that was current before, so nested
 * uses unwind in order.
 */
using System;
using System.Windows.Forms;

namespace ExcelDiffTool.View
{
    /// <summary>
    /// using の間だけ待機カーソルを表示します。
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private Cursor cursor;

        public WaitCursor()
        {
            this.cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = this.cursor;
        }
    }
}
