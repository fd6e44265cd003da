/*
 * Form whose whole content comes from the designer's InitializeComponent.
 */
using System.Windows.Forms;

namespace ExcelDiffTool.Views
{
    /// <summary>
    /// 処理中表示
    /// </summary>
    public partial class WaitDialog : Form
    {
        public WaitDialog()
        {
            InitializeComponent();
        }
    }
}
