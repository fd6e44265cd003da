/*
 * Adds BeginUpdate and EndUpdate to a RichTextBox, which turn window redrawing off and back on
 * through WM_SETREDRAW, so bulk edits paint once; calls should be paired.
 */
namespace ExcelDiffTool
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal class RichTextBoxUpdate : RichTextBox
    {
        private const int WM_SETREDRAW = 0xB;

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        public void BeginUpdate()
        {
            SendMessage(this.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
        }

        public void EndUpdate()
        {
            // Turning redraw back on does not repaint by itself, so Invalidate forces one paint of
            // the changes made meanwhile.
            SendMessage(this.Handle, WM_SETREDRAW, (IntPtr)1, IntPtr.Zero);
            this.Invalidate();
        }
    }
}
