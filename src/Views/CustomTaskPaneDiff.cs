/*
 * Hosts a DiffPane in a task pane titled with the resource string titlePaneDiff.
 */
using ExcelDiffTool.Properties;

namespace ExcelDiffTool.Views
{
    /// <summary>
    /// 差分 (文字単位の比較) の作業ウィンドウ
    /// </summary>
    public class CustomTaskPaneDiff : CustomTaskPaneBase<DiffPane>
    {
        public CustomTaskPaneDiff() : base(Resources.titlePaneDiff)
        {
        }
    }
}
