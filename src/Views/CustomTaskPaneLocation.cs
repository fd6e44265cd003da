/*
 * Hosts a ContentScaleControlPanel in a task pane titled with the resource string
 * titlePaneLocation.
 */
using ExcelDiffTool.Properties;

namespace ExcelDiffTool.Views
{
    /// <summary>
    /// 位置 (全体図) の作業ウィンドウ
    /// </summary>
    public class CustomTaskPaneLocation : CustomTaskPaneBase<ContentScaleControlPanel>
    {
        public CustomTaskPaneLocation() : base(Resources.titlePaneLocation)
        {
        }
    }
}
