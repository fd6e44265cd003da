/*
 * Event data carrying the X and Y floats given to its constructor; both are read-only afterwards.
 */
using System;

namespace ExcelDiffTool.Views
{
    /// <summary>
    /// 位置画面でクリックされた位置 (結果範囲に対する 0～1 の割合)
    /// </summary>
    public class RequiredMoveEvent : EventArgs
    {
        public float X { get; private set; }
        public float Y { get; private set; }

        public RequiredMoveEvent(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }
    }
}
