using System.Windows.Forms;

namespace ExcelDiffTool.Views
{
    /// <summary>
    /// ライセンス未登録の通知
    /// </summary>
    /// <remarks>Only informs: OK goes on, Cancel stops. No key is entered or made here.</remarks>
    public partial class LicenseDialog : Form
    {
        public LicenseDialog()
        {
            InitializeComponent();
        }
    }
}
