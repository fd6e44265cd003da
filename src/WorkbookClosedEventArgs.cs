/*
 * Carries the name of the workbook being closed; the internal constructor means only this assembly
 * can create it.
 */
namespace ExcelDiffTool
{
    using System;

    /// <summary>
    /// WorkbookClosed イベントに関連づけられているデータを提供します。
    /// </summary>
    public sealed class WorkbookClosedEventArgs : EventArgs
    {
        internal WorkbookClosedEventArgs(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// クローズ対象のワークブック名を取得します。
        /// </summary>
        public string Name { get; private set; }
    }
}
