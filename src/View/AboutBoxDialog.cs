using System.Reflection;
using System.Windows.Forms;

namespace ExcelDiffTool.View
{
    /// <summary>
    /// バージョン情報
    /// </summary>
    public partial class AboutBoxDialog : Form
    {
        public AboutBoxDialog()
        {
            InitializeComponent();
            this.lblVersion.Text = "Version " + LibAssembly.AssemblyHelper.Version;
            // The attribute is read from this add-in's assembly. Without it, the label stays
            // empty.
            var copyright = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>();
            if (copyright != null)
            {
                this.lblCopyright.Text = copyright.Copyright;
            }
        }
    }
}
