/*
 * Raises KeyDown and KeyUp for the key messages of this thread's WinForms message loop. Install
 * adds the object as a message filter and Uninstall removes it. A handler that returns true
 * swallows the message.
 */
namespace ExcelDiffTool
{
    using System.Windows.Forms;

    /// <summary>
    /// キー押下時のハンドラ。trueを返すとキーは処理済みとして捨てられます。
    /// </summary>
    public delegate bool KeyboardHookEventHandler(Keys keyData);

    /// <summary>
    /// キーボードフック
    /// </summary>
    /// <remarks>SetWindowsHookEx is not available under Mono, so the key messages of this thread's
    /// message loop are taken through a WinForms message filter.</remarks>
    public class KeyboardHook : IMessageFilter
    {
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;
        private const int WM_SYSKEYDOWN = 0x104;
        private const int WM_SYSKEYUP = 0x105;

        public event KeyboardHookEventHandler KeyDown;
        public event KeyboardHookEventHandler KeyUp;

        public void Install()
        {
            Application.AddMessageFilter(this);
        }

        public void Uninstall()
        {
            Application.RemoveMessageFilter(this);
        }

        public bool PreFilterMessage(ref Message m)
        {
            KeyboardHookEventHandler handler;
            switch (m.Msg)
            {
                // System keys, such as combinations with Alt, are reported as plain key presses.
                case WM_KEYDOWN:
                case WM_SYSKEYDOWN:
                    handler = this.KeyDown;
                    break;
                case WM_KEYUP:
                case WM_SYSKEYUP:
                    handler = this.KeyUp;
                    break;
                default:
                    return false;
            }
            // Masking with KeyCode drops the modifier bits. With no subscriber the method returns
            // false and the message passes on.
            return handler != null && handler((Keys)(int)m.WParam & Keys.KeyCode);
        }
    }
}
