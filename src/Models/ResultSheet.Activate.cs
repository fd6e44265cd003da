/*
 * Activate and Deactivate attach and detach the same seven handlers on Excel and on both panes.
 * Calls must alternate, because a second Activate would add every handler again, so each would run
 * twice.
 */
namespace ExcelDiffTool.Models
{
    public partial class ResultSheet
    {
        /// <summary>
        /// アクティブになったシートのイベントを登録し、パネルとボタンの状態を更新します。
        /// </summary>
        public void Activate()
        {
            // Subscribing comes first, so the refreshes below run with the handlers already in
            // place.
            excel.SheetChange += Excel_SheetChange;
            excel.SheetSelectionChange += Excel_SheetSelectionChange;
            paneDiff.RequiredMoveEvent += PaneDiff_RequiredMoveEvent;
            diffPanel.VisibleChanged += DiffPanel_VisibleChanged;
            paneLocation.ChangedScaleEvent += PaneLocation_ChangedScaleEvent;
            paneLocation.RequiredMoveEvent += PaneLocation_RequiredMoveEvent;
            locationPanel.VisibleChanged += LocationPanel_VisibleChanged;

            // ResultColor builds its coloured-cell lists in GetResultImage, which the hidden location
            // pane never calls; the moves, copies and updateEnable read those lists.
            if (!locationPanel.Visible && resultColor.NeedUpdateListCell)
                resultColor.GetResultImage().Dispose();
            // The refreshes come after the coloured-cell lists are built, and updateEnable runs
            // last.
            updatePanelLocation(true, true);
            updatePanelDiff();
            updateEnable();
        }

        /// <summary>
        /// イベントの登録を解除します。
        /// </summary>
        public void Deactivate()
        {
            // These must name the same handlers as Activate, or the old ones would keep firing for
            // a sheet that is no longer active.
            excel.SheetChange -= Excel_SheetChange;
            excel.SheetSelectionChange -= Excel_SheetSelectionChange;
            paneDiff.RequiredMoveEvent -= PaneDiff_RequiredMoveEvent;
            diffPanel.VisibleChanged -= DiffPanel_VisibleChanged;
            paneLocation.ChangedScaleEvent -= PaneLocation_ChangedScaleEvent;
            paneLocation.RequiredMoveEvent -= PaneLocation_RequiredMoveEvent;
            locationPanel.VisibleChanged -= LocationPanel_VisibleChanged;
        }
    }
}
