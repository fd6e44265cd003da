/*
 * Wraps one worksheet that holds a diff result laid out in blocks of two or three rows, with one
 * row per compared file. It finds the result range under the sheet's diff root. It keeps bindable
 * flags that say which files are shown and which copy or jump actions are allowed, and it rebuilds
 * those flags from the active cell in updateEnable. Navigation funnels through moveLeftRight,
 * which takes a selector over the coloured cells held by resultColor. Copies between neighbouring
 * file rows are built as command objects and run through undoRedo so they can be undone, and both
 * panes are refreshed from resultColor afterwards.
 */
using ExcelDiff.Models;
using ExcelDiffTool.Extentions;
using ExcelDiffTool.Interfaces;
using ExcelDiffTool.Models.Commands;
using ExcelDiffTool.Properties;
using ExcelDiffTool.Views;
using LibAssembly;
using LibMessage;
using Microsoft.Office.Tools.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using System.Threading.Tasks;
using ExcelDiffTool.View;
using System.ComponentModel;
using ExcelDiffCmn;

namespace ExcelDiffTool.Models
{
    public partial class ResultSheet : INotifyPropertyChanged, IDisposable
    {
        #region Properties

        /// <summary>
        /// Each setter in this region returns early when the value is unchanged, comparing strings
        /// ordinally. PropertyChanged therefore fires only on a real change, and bound views are
        /// not refreshed for nothing.
        /// </summary>
        private string name;
        public string Name
        {
            get { return this.name; }
            set
            {
                if (string.Equals(this.name, value, StringComparison.Ordinal)) return;
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Read from the sheet in the constructor. It decides whether a block has two or three file
        /// rows, and it is passed to GetFileIndex, getDiffTextModel and SetViewFile.
        /// </summary>
        private bool threeWay;
        public bool ThreeWay
        {
            get { return this.threeWay; }
            set
            {
                if (this.threeWay == value) return;
                this.threeWay = value;
                this.OnPropertyChanged("ThreeWay");
            }
        }

        /// <summary>
        /// Set only once in this class, from sheet.IsChanged() in the constructor.
        /// </summary>
        private bool changeFlag;
        public bool ChangeFlag
        {
            get { return this.changeFlag; }
            set
            {
                if (this.changeFlag == value) return;
                this.changeFlag = value;
                this.OnPropertyChanged("ChangeFlag");
            }
        }

        /// <summary>
        /// The three view flags start true. The constructor reads them from the hidden state of the
        /// first block's rows, SetViewFile writes the requested values, and ClearFilter resets them
        /// to true.
        /// </summary>
        private bool flagViewFile1 = true;
        public bool FlagViewFile1
        {
            get { return this.flagViewFile1; }
            set
            {
                if (this.flagViewFile1 == value) return;
                this.flagViewFile1 = value;
                this.OnPropertyChanged("FlagViewFile1");
            }
        }

        private bool flagViewFile2 = true;
        public bool FlagViewFile2
        {
            get { return this.flagViewFile2; }
            set
            {
                if (this.flagViewFile2 == value) return;
                this.flagViewFile2 = value;
                this.OnPropertyChanged("FlagViewFile2");
            }
        }

        private bool flagViewFile3 = true;
        public bool FlagViewFile3
        {
            get { return this.flagViewFile3; }
            set
            {
                if (this.flagViewFile3 == value) return;
                this.flagViewFile3 = value;
                this.OnPropertyChanged("FlagViewFile3");
            }
        }

        /// <summary>
        /// The three Can flags are recomputed by updateEnable from the active cell. MoveOrg,
        /// CopyUp/CopyDown and the block copy methods return at once while their flag is false.
        /// </summary>
        private bool canMoveOrg;
        public bool CanMoveOrg
        {
            get { return this.canMoveOrg; }
            set
            {
                if (this.canMoveOrg == value) return;
                this.canMoveOrg = value;
                this.OnPropertyChanged("CanMoveOrg");
            }
        }

        private bool canCopyUp;
        public bool CanCopyUp
        {
            get { return this.canCopyUp; }
            set
            {
                if (this.canCopyUp == value) return;
                this.canCopyUp = value;
                this.OnPropertyChanged("CanCopyUp");
            }
        }

        private bool canCopyDown;
        public bool CanCopyDown
        {
            get { return this.canCopyDown; }
            set
            {
                if (this.canCopyDown == value) return;
                this.canCopyDown = value;
                this.OnPropertyChanged("CanCopyDown");
            }
        }

        /// <summary>
        /// Empty while the action is allowed, or after updateEnable resets it. Otherwise it holds a
        /// resource text that explains why the action is off.
        /// </summary>
        private string canMoveOrgReason;
        public string CanMoveOrgReason
        {
            get { return this.canMoveOrgReason; }
            set
            {
                if (string.Equals(this.canMoveOrgReason, value, StringComparison.Ordinal)) return;
                this.canMoveOrgReason = value;
                this.OnPropertyChanged("CanMoveOrgReason");
            }
        }

        private string canCopyUpReason;
        public string CanCopyUpReason
        {
            get { return this.canCopyUpReason; }
            set
            {
                if (string.Equals(this.canCopyUpReason, value, StringComparison.Ordinal)) return;
                this.canCopyUpReason = value;
                this.OnPropertyChanged("CanCopyUpReason");
            }
        }

        private string canCopyDownReason;
        public string CanCopyDownReason
        {
            get { return this.canCopyDownReason; }
            set
            {
                if (string.Equals(this.canCopyDownReason, value, StringComparison.Ordinal)) return;
                this.canCopyDownReason = value;
                this.OnPropertyChanged("CanCopyDownReason");
            }
        }

        /// <summary>
        /// Follows resultColor.IsMerged through the handler attached in the constructor.
        /// </summary>
        private bool canSaveSheet;
        public bool CanSaveSheet
        {
            get { return this.canSaveSheet; }
            set
            {
                if (this.canSaveSheet == value) return;
                this.canSaveSheet = value;
                this.OnPropertyChanged("CanSaveSheet");
            }
        }

        /// <summary>
        /// Every copy command is passed to Do on this controller, so copies can be undone.
        /// </summary>
        public UndoRedoControler undoRedo;

        public Excel.Application excel;
        public Excel._Worksheet sheet;
        /// <summary>
        /// firstCell is the top-left result cell and lastCell the bottom-right one, found in the
        /// constructor from the current region.
        /// </summary>
        public Excel.Range firstCell;
        public Excel.Range lastCell;
        private int firstColumn;
        private int firstRow;
        private int lastColumn;
        private int lastRow;

        /// <summary>
        /// The four bound getters cache lazily and use 0 as "not yet read". Excel rows and columns
        /// start at 1, so 0 is never a real value. Once read, a value is kept even if firstCell or
        /// lastCell is reassigned later.
        /// </summary>
        public int FirstColumn
        {
            get
            {
                if (this.firstColumn == 0) this.firstColumn = this.firstCell.Column;
                return this.firstColumn;
            }
        }

        public int FirstRow
        {
            get
            {
                if (this.firstRow == 0) this.firstRow = this.firstCell.Row;
                return this.firstRow;
            }
        }

        public int LastColumn
        {
            get
            {
                if (this.lastColumn == 0) this.lastColumn = this.lastCell.Column;
                return this.lastColumn;
            }
        }

        public int LastRow
        {
            get
            {
                if (this.lastRow == 0) this.lastRow = this.lastCell.Row;
                return this.lastRow;
            }
        }

        /// <summary>
        /// The rectangle from firstCell to lastCell. Every lookup, filter and navigation step in
        /// this class is limited to it.
        /// </summary>
        public Excel.Range resultRange;
        private Excel.Range resultRangeFile1;
        /// <summary>
        /// The three per-file ranges are built on first access by getResultRangeFile and then
        /// cached, so later changes to the sheet layout are not seen.
        /// </summary>
        public Excel.Range ResultRangeFile1
        {
            get
            {
                if (this.resultRangeFile1 == null) this.resultRangeFile1 = this.getResultRangeFile(0);
                return this.resultRangeFile1;
            }
        }

        private Excel.Range resultRangeFile2;
        public Excel.Range ResultRangeFile2
        {
            get
            {
                if (this.resultRangeFile2 == null) this.resultRangeFile2 = this.getResultRangeFile(1);
                return this.resultRangeFile2;
            }
        }

        private Excel.Range resultRangeFile3;
        public Excel.Range ResultRangeFile3
        {
            get
            {
                if (this.resultRangeFile3 == null) this.resultRangeFile3 = this.getResultRangeFile(2);
                return this.resultRangeFile3;
            }
        }

        /// <summary>
        /// The anchor of the result table. The results start two rows below it and one column to
        /// its right, and GetOptionName reads the cell directly below it.
        /// </summary>
        public Excel.Range diffRoot;

        /// <summary>
        /// The task pane hosts and the controls they contain. Visibility is checked on the host,
        /// while drawing goes to the control.
        /// </summary>
        private CustomTaskPaneDiff diffPanel;
        private CustomTaskPaneLocation locationPanel;
        private ContentScaleControlPanel paneLocation;
        private DiffPane paneDiff;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public ResultColor resultColor;

        /// <summary>
        /// Steps run in order: sheet facts first, then the ranges, then the view flags, and
        /// resultColor last, because ResultColor receives this instance.
        /// </summary>
        public ResultSheet(Excel._Worksheet sheet, UndoRedoControler undoRedo, CustomTaskPaneLocation locationPanel, CustomTaskPaneDiff diffPanel)
        {
            this.sheet = sheet;
            Name = this.sheet.Name;
            excel = this.sheet.Application;
            this.locationPanel = locationPanel;
            paneLocation = this.locationPanel.Control;
            this.diffPanel = diffPanel;
            paneDiff = this.diffPanel.Control;
            this.undoRedo = undoRedo;
            ThreeWay = this.sheet.IsThreeWay();
            ChangeFlag = this.sheet.IsChanged();

            diffRoot = sheet.GetDiffRoot(ThreeWay);
            // Offset[2, 1] moves two rows down and one column right from the diff root to reach
            // the first result cell.
            firstCell = diffRoot.Offset[2, 1];
            var last = firstCell.CurrentRegion;
            // Indexing Cells by Count gives the last cell of the contiguous block around
            // firstCell, which becomes the bottom-right corner.
            lastCell = last.Cells[last.Cells.Count];
            resultRange = sheet.Range[this.firstCell, this.lastCell];
            // A hidden first, second or third row at the start of the results means that file was
            // filtered out, so the flags reflect the filter already saved in the sheet.
            FlagViewFile1 = !firstCell.EntireRow.Hidden;
            FlagViewFile2 = !firstCell.Offset[1, 0].EntireRow.Hidden;
            FlagViewFile3 = !firstCell.Offset[2, 0].EntireRow.Hidden;

            resultColor = new ResultColor(this);
            // Any property change on resultColor copies IsMerged into CanSaveSheet.
            resultColor.PropertyChanged += (s, e) => CanSaveSheet = resultColor.IsMerged;
        }

        public void Dispose()
        {
            // Disposal only delegates to Deactivate.
            Deactivate();
        }

        /// <summary>
        /// Maps 0, 1 and 2 to the cached per-file ranges. Any other index throws
        /// ApplicationException.
        /// </summary>
        public Excel.Range GetResultRangeFile(int fileIndex)
        {
            switch (fileIndex)
            {
                case 0:
                    return ResultRangeFile1;
                case 1:
                    return ResultRangeFile2;
                case 2:
                    return ResultRangeFile3;
                default:
                    throw new ApplicationException();
            }
        }

        /// <summary>
        /// 指定したファイルに該当する結果範囲の行を返します。
        /// </summary>
        private Excel.Range getResultRangeFile(int fileIndex)
        {
            // Intersecting resultRange with the entire column of its top-left cell gives only the
            // first result column, one cell per row.
            var firstColumnRange = excel.Intersect2(new Excel.Range[] { resultRange, (resultRange[1, 1] as Excel.Range).EntireColumn });
            // Keeps the first-column cells whose file index matches, joins them with Union2, and
            // widens the union to whole rows. The result holds every sheet row that belongs to
            // that file.
            return excel.Union2(firstColumnRange.Cells.Cast<Excel.Range>().Where(a => a.GetFileIndex(ThreeWay) == fileIndex).ToArray()).EntireRow;
        }

        /// <summary>
        /// シートの値変更を検知するイベントハンドラです。
        /// </summary>
        /// <param name="Sh">対象のシート</param>
        /// <param name="Target">変更を受けたセル</param>
        private void Excel_SheetChange(object Sh, Excel.Range Target)
        {
            // Events raised for other sheets are ignored.
            if (Sh != sheet) return;
            // The value change is flagged on resultColor before both panes are redrawn from it,
            // and before updateEnable recomputes the flags.
            this.resultColor.NeedUpdateListCell = true;
            updatePanelLocation(true, true);
            updatePanelDiff();
            updateEnable();
        }

        private void Excel_SheetSelectionChange(object Sh, Excel.Range Target)
        {
            if (Sh != sheet) return;
            // A selection change does not alter any value, so only the location region is redrawn,
            // not the image.
            updatePanelLocation(false, true);
            updatePanelDiff();
            updateEnable();
        }

        private void PaneDiff_RequiredMoveEvent(object sender, Tuple<List<ResultCell>, bool> e)
        {
            // Item2 true jumps to the previous listed cell and false to the next one. In both
            // cases only cells that belong to this sheet are considered.
            if (e.Item2)
                moveLeftColor(e.Item1.ToArray());
            else
                moveRightColor(e.Item1.ToArray());
        }

        private void DiffPanel_VisibleChanged(object sender, EventArgs e)
        {
            updatePanelDiff();
        }

        private void PaneLocation_ChangedScaleEvent(object sender, EventArgs e)
        {
            // The pane reports its region as fractions of the result range, and moveCell turns
            // them into a cell.
            moveCell(paneLocation.GetRegion());
        }

        private void PaneLocation_RequiredMoveEvent(object sender, RequiredMoveEvent e)
        {
            moveCell(e.X, e.Y);
        }

        private void LocationPanel_VisibleChanged(object sender, EventArgs e)
        {
            updatePanelLocation(true, true);
        }

        private void updatePanelLocation(bool image, bool region)
        {
            // No work is done while the location pane is hidden. Showing it triggers a full
            // refresh through LocationPanel_VisibleChanged.
            if (locationPanel.Visible)
            {
                if (image)
                    paneLocation.SetImage(resultColor.GetResultImage());
                if (region)
                    paneLocation.SetRegion(getCurrentRegion());
            }
        }

        private void updatePanelDiff()
        {
            if (diffPanel.Visible)
            {
                try
                {
                    // The diff text is only rebuilt when the active cell lies inside the result
                    // range, because getDiffTextModel reads the block around it.
                    var activeCell = this.excel.ActiveCell;
                    if (this.excel.Intersect(this.resultRange, activeCell) != null)
                    {
                        paneDiff.DiffTextModel = getDiffTextModel(activeCell);
                        paneDiff.Compare();
                    }
                }
                catch (Exception)
                {
                }
                // Colours are applied whenever the pane is visible, even if building the model
                // failed and the exception was swallowed.
                paneDiff.SetColor(resultColor);
            }
        }

        #region Methods

        internal void SaveSheet()
        {
            // Passes only this sheet to the merge manager.
            MargeBookManager margeBookManager = new MargeBookManager();
            margeBookManager.MergeSheets(new[] { this });
        }

        /// <summary>
        /// コンテンツスケール画面からフォーカス位置を変更します。
        /// </summary>
        private void moveCell(System.Drawing.RectangleF rect)
        {
            var firstRange = resultRange.Cast<Excel.Range>().First();
            // Rounds to the nearest cell. For example, with 200 result rows and rect.Y = 0.25, the
            // row is 50 rows below the first result row. Goto with true scrolls that cell to the
            // top-left of the window.
            var row = (int)Math.Round(rect.Y * this.resultRange.Rows.Count) + firstRange.Row;
            var column = (int)Math.Round(rect.X * this.resultRange.Columns.Count) + firstRange.Column;
            excel.Goto(this.sheet.Cells[row, column], true);
        }

        /// <summary>
        /// コンテンツスケール画面からフォーカス位置を変更します。
        /// </summary>
        private void moveCell(float x, float y)
        {
            // For example, with 300 result rows and y = 0.5, Floor gives 150, so the cell 150 rows
            // below the first result row is selected.
            var firstRange = resultRange.Cast<Excel.Range>().First();
            // The clicked point lies inside the cell it falls on, so the fraction is rounded down.
            // Goto passes false, so Excel only selects the cell without scrolling it to the corner.
            var row = (int)Math.Floor(y * this.resultRange.Rows.Count) + firstRange.Row;
            var column = (int)Math.Floor(x * this.resultRange.Columns.Count) + firstRange.Column;
            excel.Goto(this.sheet.Cells[row, column], false);
        }

        /// <summary>
        /// コンテンツスケール画面用のフォーカスのサイズを求めます。
        /// </summary>
        private RectangleF? getCurrentRegion()
        {
            // Any Excel failure while reading windows or ranges is swallowed and leads to null,
            // meaning no region.
            try
            {
                float regionX;
                float regionY;
                float regionWidth;
                float regionHeight;
                var visibleRange = getVisibleRange();
                if (visibleRange != null)
                {
                    // Only the part of the visible area that overlaps the results is measured.
                    // With no overlap, every field of the region is set to 10.
                    var pos = excel.Intersect(this.resultRange, visibleRange);
                    if (pos == null)
                    {
                        regionX = 10F;
                        regionY = 10F;
                        regionWidth = 10F;
                        regionHeight = 10F;
                    }
                    else
                    {
                        var columns = pos.Columns.Count;
                        var rows = pos.Rows.Count;
                        // Positions become fractions of the result size. The column term treats
                        // column 2 as the left edge, and the row term subtracts diffRoot.Row + 2,
                        // which is firstCell's row. For example, with 100 result rows and the
                        // overlap starting 10 rows below firstCell, regionY is 0.1.
                        regionX = ((float)pos.Column - 2) * (1F / this.resultRange.Columns.Count);
                        regionY = ((float)pos.Row - diffRoot.Row - 2) * (1F / this.resultRange.Rows.Count);
                        regionWidth = (float)columns / (float)this.resultRange.Columns.Count;
                        regionHeight = (float)rows / (float)this.resultRange.Rows.Count;
                    }
                    return new RectangleF(regionX, regionY, regionWidth, regionHeight);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// 現時点フォーカスdiffDiffTextModelを返却します。
        /// </summary>
        private DiffTextModel getDiffTextModel(Excel.Range target)
        {
            var model = new DiffTextModel()
            {
                SheetName = Name,
                ThreeWay = ThreeWay,
                DelColor = resultColor.ColorNoExist
            };
            // fileIndex is the target's row within its block, so Offset[-fileIndex] reaches the block's first row.
            // For example, a target in file 3 (fileIndex = 2) reads offsets -2, -1 and 0.
            var fileIndex = target.GetFileIndex(ThreeWay);
            model.File1 = new DiffDataFile(target.Offset[0 - fileIndex, 0]);
            model.File2 = new DiffDataFile(target.Offset[1 - fileIndex, 0]);
            if (ThreeWay)
            {
                model.File3 = new DiffDataFile(target.Offset[2 - fileIndex, 0]);
            }
            return model;
        }

        /// <summary>
        /// 現時点 Excel 上に表示されている範囲を返却します。
        /// </summary>
        private Excel.Range getVisibleRange()
        {
            // VisibleRange covers only the scrolling pane when panes are split or frozen.
            var target = excel.ActiveWindow.VisibleRange;
            var firstVisible = target[1];
            var lastVisible = target[target.Count];
            // When the scrolling pane is at its top or left limit, the range is widened back to
            // row 1 or column 1, so the frozen rows or columns count as visible. For example, with
            // SplitRow 3 and the first visible row 4, the range starts at row 1.
            if (firstVisible.Row == excel.ActiveWindow.SplitRow + 1 && firstVisible.Column == excel.ActiveWindow.SplitColumn + 1)
                return sheet.Range[sheet.Cells[1, 1], lastVisible];
            if (firstVisible.Row == excel.ActiveWindow.SplitRow + 1)
                return sheet.Range[sheet.Cells[1, firstVisible.Column], lastVisible];
            if (firstVisible.Column == excel.ActiveWindow.SplitColumn + 1)
                return sheet.Range[sheet.Cells[firstVisible.Row, 1], lastVisible];
            return target;
        }

        /// <summary>
        /// 入力セルのインデントが編集済みかどうか
        /// セルの色が白以外の場合、編集済みと判断します。
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private bool isChangedCell(Excel.Range cell)
        {
            // 16777215 is 0xFFFFFF, which is white. Any other interior colour counts as edited.
            return cell.Interior.Color != 16777215;
        }


        /// <summary>
        /// 入力セルのブロック (３行) が編集済みかどうか
        /// セルの色が白以外の場合、編集済みと判断します。
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private bool isChangedBlock(Excel.Range cell)
        {
            if (ThreeWay)
            {
                for (var i = 0; i <= 2; i++)
                {
                    if (cell.Offset[i, 0].Interior.Color != 16777215)
                        return true;
                }
            }
            else
            {
                return cell.Interior.Color != 16777215;
            }
            return false;
        }

        /// <summary>
        /// グリッドの表示を制御します。 
        /// 「全部」「原本」「修正」
        /// </summary>
        /// <param name="file1">全部</param>
        /// <param name="file2">原本</param>
        /// <param name="file3">修正</param>
        public void SetViewFile(bool file1, bool file2, bool file3)
        {
            // One flag per file in the block. The two-way case drops file3, so GetFileIndex only
            // ever indexes within the array's length.
            bool[] files;
            if (ThreeWay) files = new[] { file1, file2, file3 };
            else files = new[] { file1, file2 };

            // Screen updating is switched off for the duration of the using block, so the
            // row-by-row hiding is not redrawn step by step.
            using (new ExcelScreenUpdating(excel))
            {
                // Starts from a fully visible grid, so only the choices below decide what stays
                // hidden.
                ClearFilter();

                if (files.Any(a => !a))
                {
                    foreach (var row in resultRange.Rows.Cast<Excel.Range>())
                    {
                        // A row is hidden when its file is unchecked, and also when it carries
                        // ColorNoExist.
                        var target = !files[row.GetFileIndex(ThreeWay)];
                        target = target || row.IsColor(resultColor.ColorNoExist);
                        row.Hidden = target;
                    }
                }

                // When every file is shown, the grid stays as ClearFilter left it.
                if (files.Any(a => !a))
                {
                    for (var column = 1; column <= resultRange.Columns.Count; column++)
                    {
                        // For each column, the cells of each shown file are checked together. A
                        // column is hidden when that file's cells in it are marked with
                        // ColorNoExist. Because each shown file overwrites EntireColumn.Hidden,
                        // the last shown file in order decides.
                        foreach (var x in files.Select((v, i) => new { v, i }))
                        {
                            if (x.v)
                            {
                                var target = resultRange[x.i + 1, column] as Excel.Range;
                                var targetEntireColumn = getResultEntireColumn(target);
                                var hidden = targetEntireColumn.IsColor(resultColor.ColorNoExist);
                                targetEntireColumn.EntireColumn.Hidden = hidden;
                            }
                        }
                    }
                }
            }

            // Set after ClearFilter has reset them to true, so the stored flags end up matching
            // the request.
            FlagViewFile1 = file1;
            FlagViewFile2 = file2;
            FlagViewFile3 = file3;
        }

        /// <summary>
        /// グリッドの表示を制御します。 
        /// 「変更箇所のみ」
        /// </summary>
        public void SetChangeOnly()
        {
            using (new ExcelScreenUpdating(excel))
            {
                ClearFilter();

                foreach (var row in resultRange.Rows.Cast<Excel.Range>())
                {
                    // Hides every row in which no cell is non-white. The view flags stay true, as
                    // ClearFilter left them.
                    row.Hidden = !row.Cells.Cast<Excel.Range>().Any(a => isChangedCell(a));
                }
            }
        }

        /// <summary>
        /// Viewの非表示設定をクリアします。
        /// </summary>
        public void ClearFilter()
        {
            using (new ExcelScreenUpdating(excel))
            {
                // Unhides every row and column that crosses the result range.
                resultRange.EntireRow.Hidden = false;
                resultRange.EntireColumn.Hidden = false;
                FlagViewFile1 = true;
                FlagViewFile2 = true;
                FlagViewFile3 = true;
            }
        }

        /// <summary>
        /// フォーカスを左に移動する
        /// </summary>
        public bool MoveLeft()
        {
            // Finds the closest coloured cell before the active one in reading order. That is a
            // cell earlier in the same block row, or any cell in an earlier block, sorted by row
            // and then column with the last one taken. A null list makes this return false without
            // moving.
            return moveLeftRight(new ResultCell(excel.ActiveCell, this),
                    (activeBlockRow, activeColumn) =>
                    {
                        var list = resultColor.GetColoredList();
                        if (list == null) return null;
                        return list
                            .Where(a =>
                                    (a.GetBlockRow() == activeBlockRow && a.Column < activeColumn)
                                 || (a.GetBlockRow() < activeBlockRow))
                            .OrderBy(a => a.Row)
                            .ThenBy(a => a.Column)
                            .LastOrDefault();
                    });
        }

        /// <summary>
        /// フォーカスを右に移動する
        /// </summary>
        public bool MoveRight()
        {
            // The mirror of MoveLeft: it takes the first coloured cell after the active one,
            // either later in the same block row or in a later block.
            return moveLeftRight(new ResultCell(excel.ActiveCell, this),
                    (activeBlockRow, activeColumn) =>
                    {
                        var list = resultColor.GetColoredList();
                        if (list == null) return null;
                        return list
                            .Where(a =>
                                    (a.GetBlockRow() == activeBlockRow && a.Column > activeColumn)
                                 || (a.GetBlockRow() > activeBlockRow))
                            .OrderBy(a => a.Row)
                            .ThenBy(a => a.Column)
                            .FirstOrDefault();
                    });
        }

        /// <summary>
        /// フォーカスを上に移動する
        /// </summary>
        public bool MoveUp()
        {
            return moveUpSub(new ResultCell(excel.ActiveCell, this));
        }

        private bool moveUpSub(ResultCell target)
        {
            return moveLeftRight(target,
                    (activeBlockRow, activeColumn) =>
                    {
                        var list = resultColor.GetColoredList();
                        if (list == null) return null;
                        // Looks only at earlier blocks at or left of the active column, and sorts
                        // by column, then row, both descending. The same column wins first, and
                        // within it the nearest block above. For example, from column 4, a cell at
                        // column 4 two blocks up beats one at column 2 in the block just above.
                        return list
                            .Where(a => a.GetBlockRow() < activeBlockRow)
                            .Where(a => a.Column <= activeColumn)
                            .OrderByDescending(a => a.Column)
                            .ThenByDescending(a => a.Row)
                            .FirstOrDefault();
                    });
        }

        /// <summary>
        /// フォーカスを下に移動する
        /// </summary>
        public bool MoveDown()
        {
            return moveDownSub(new ResultCell(excel.ActiveCell, this));
        }

        private bool moveDownSub(ResultCell target)
        {
            return moveLeftRight(target,
                    (activeBlockRow, activeColumn) =>
                    {
                        var list = resultColor.GetColoredList();
                        if (list == null) return null;
                        return list
                            .Where(a => a.GetBlockRow() > activeBlockRow)
                            .Where(a => a.Column >= activeColumn)
                            .OrderBy(a => a.Column)
                            .ThenBy(a => a.Row)
                            .FirstOrDefault();
                    });
        }

        internal void MoveBlockUp()
        {
            var activeCell = excel.ActiveCell;

            // Does nothing when the active cell is outside the result range.
            if (excel.Intersect(resultRange, activeCell) == null) return;

            Excel.Range target;
            // A coloured active cell sits in a run of coloured cells. The jump starts from the
            // run's top row, so moveUpSub leaves the run instead of landing inside it.
            if (!activeCell.IsColor(Color.White))
            {
                var fileIndex = activeCell.GetFileIndex(ThreeWay);

                int indexDirection;
                // The first file scans downward and the last (third, or second of two) upward. The
                // middle file goes toward the neighbouring row that is also coloured.
                if (fileIndex == 0) indexDirection = 1;
                else if (fileIndex == 2 || !ThreeWay) indexDirection = -1;
                else if (!activeCell.Offset[1, 0].IsColor(Color.White))
                    indexDirection = 1;
                else
                    indexDirection = -1;

                // Item1 is taken as the list of cells in the coloured run around the active cell,
                // scanned in indexDirection.
                var region = resultColor.GetCurrentRegion(activeCell, indexDirection);

                var top = region.Item1.OrderBy(a => a.Row).FirstOrDefault();

                // When the run is empty there is no start point, and the method returns without
                // moving.
                if (top == null) return;

                // Keeps the active column but moves to the run's top row.
                target = sheet.Cells[top.Range.Row, activeCell.Column];
            }
            else
            {
                // A white cell is not in a run, so the search starts from the cell itself.
                target = activeCell;
            }

            moveUpSub(new ResultCell(target, this));
        }

        internal void MoveBlockDown()
        {
            var activeCell = excel.ActiveCell;

            if (excel.Intersect(resultRange, activeCell) == null) return;

            Excel.Range target;
            if (!activeCell.IsColor(Color.White))
            {
                var fileIndex = activeCell.GetFileIndex(ThreeWay);

                int indexDirection;
                if (fileIndex == 0) indexDirection = 1;
                else if (fileIndex == 2 || !ThreeWay) indexDirection = -1;
                else if (!activeCell.Offset[1, 0].IsColor(Color.White))
                    indexDirection = 1;
                else
                    indexDirection = -1;

                var region = resultColor.GetCurrentRegion(activeCell, indexDirection);

                // The mirror of MoveBlockUp: the run's bottom row is taken so moveDownSub starts
                // below the run.
                var top = region.Item1.OrderByDescending(a => a.Row).FirstOrDefault();

                if (top == null) return;

                target = sheet.Cells[top.Range.Row, activeCell.Column];
            }
            else
            {
                target = activeCell;
            }

            moveDownSub(new ResultCell(target, this));
        }

        private bool moveLeftColor(ResultCell[] colRange)
        {
            return moveLeftRight(new ResultCell(excel.ActiveCell, this),
                    (activeBlockRow, activeColumn) =>
                    {
                        // Same ordering as MoveLeft, but the candidates come from the diff pane's
                        // list, limited to cells of this sheet.
                        return colRange
                            .Where(a => a.resultSheet.sheet == sheet)
                            .Where(a =>
                                    (a.GetBlockRow() == activeBlockRow && a.Column < activeColumn)
                                 || (a.GetBlockRow() < activeBlockRow))
                            .OrderBy(a => a.Row)
                            .ThenBy(a => a.Column)
                            .LastOrDefault();
                    });

        }

        private bool moveRightColor(ResultCell[] colRange)
        {
            return moveLeftRight(new ResultCell(excel.ActiveCell, this),
                    (activeBlockRow, activeColumn) =>
                    {
                        return colRange
                            .Where(a => a.resultSheet.sheet == sheet)
                            .Where(a => 
                                    (a.GetBlockRow() == activeBlockRow && a.Column > activeColumn)
                                 || (a.GetBlockRow() > activeBlockRow))
                            .OrderBy(a => a.Row)
                            .ThenBy(a => a.Column)
                            .FirstOrDefault();
                    });
        }

        /// <summary>
        /// Builds one DiffTextModel per merge cell of file 0. Select is deferred, so the models are
        /// built again on each enumeration.
        /// </summary>
        public IEnumerable<DiffTextModel> GetMergeDiffDataFile()
        {
            return resultColor
                .GetMergeRange(0)
                .Select(a => getDiffTextModel(a.Range));
        }

        private bool moveLeftRight(ResultCell target, Func<int, int, ResultCell> funcSelectCell)
        {
            using (new WaitCursor())
            {
                // An active cell outside the results falls back to the first result cell, so
                // navigation always has a start point.
                if (excel.Intersect(resultRange, target.Range) == null)
                    target = new ResultCell(firstCell, this);

                // The file row is remembered, so after the jump the same file's row in the chosen
                // block is activated.
                var fileIndex = target.GetFileIndex();
                var activeBlockRow = target.GetBlockRow();
                var activeColumn = target.Column;

                // The selector receives the block row and the column and returns the target cell,
                // or null for no move.
                var selectCell = funcSelectCell(activeBlockRow, activeColumn);

                if (selectCell == null) return false;

                // GetFileRange maps the chosen cell to its block's row for the remembered file
                // before activating it.
                selectCell.GetFileRange(fileIndex).Activate();
            }

            return true;
        }

        internal void MoveOrg(OriginalBookManager bookManager)
        {
            if (!CanMoveOrg) return;

            try
            {
                // Errors from the original-book lookup are shown to the user instead of being
                // thrown further.
                bookManager.Goto(new ResultCell(excel.ActiveCell, this));
            }
            catch (Exception ex)
            {
                MyMessage.ShowException(ex);
            }
        }

        internal ProjectPageModel GetProjectPageModel()
        {
            // Reads the values of the table around A1, which serves as the header area of the
            // sheet, and passes them with the sheet name and culture.
            var value = this.sheet.Range["A1"].CurrentRegion.Value;
            return new ProjectPageModel(this.sheet.Name, value, this.sheet.GetCulture());
        }

        internal void CopyDown()
        {
            if (!CanCopyDown) return;

            // Copies from the active file row to the row below it in the same block. updateEnable
            // has already made sure that row belongs to the same block.
            ICommand cmd = createCopyCommand(new ResultCell(excel.ActiveCell, this), new ResultCell(excel.ActiveCell.Offset[1, 0], this));
            this.undoRedo.Do(cmd);
            // The copy marks a target file without a selection change, so the flags are refreshed here.
            updateEnable();
        }

        internal void CopyUp()
        {
            if (!CanCopyUp) return;

            ICommand cmd = createCopyCommand(new ResultCell(excel.ActiveCell, this), new ResultCell(excel.ActiveCell.Offset[-1, 0], this));
            this.undoRedo.Do(cmd);
            updateEnable();
        }

        private ICommand createCopyCommand(ResultCell fromCell, ResultCell toCell)
        {
            var fromFileIndex = fromCell.GetFileIndex();
            var toFileIndex = toCell.GetFileIndex();
            var toCellList = toCell.GetListCell();

            // There are three cases. When the target file has no area, all of the source file's
            // added rows replace the target's rows. When either cell is marked with ColorNoExist,
            // a whole row or column is copied. Otherwise only the single cell is copied.
            if (this.GetProjectPageModel().GetProjectPageFile(toFileIndex).IsAreaNothing)
            {
                // The two row lists are built in parallel with Task.Run, and Result blocks until
                // each is ready. Grouping by row keeps one entire row per sheet row.
                var fromRangeTask = Task.Run(() => this.resultColor.ListAdd[fromFileIndex].GroupBy(a => a.Row).Select(a => a.First().GetEntireRow()).ToArray());
                var toRangeTask = Task.Run(() => toCellList.GroupBy(a => a.Row).Select(a => a.First().GetEntireRow()).ToArray());
                return new CellCopyCommand(toCellList, this.excel.Union2(fromRangeTask.Result), this.excel.Union2(toRangeTask.Result), this.resultColor);
            }
            else if (fromCell.IsColor(this.resultColor.ColorNoExist) || toCell.IsColor(this.resultColor.ColorNoExist))
            {
                // If neither the row nor the column of either cell is marked, no command fits and
                // ApplicationException is thrown.
                if (fromCell.IsColorRow(this.resultColor.ColorNoExist) || toCell.IsColorRow(this.resultColor.ColorNoExist))
                {
                    return new RowCopyCommand(fromCell, toCell);
                }
                else if (fromCell.IsColorColumn(this.resultColor.ColorNoExist) || toCell.IsColorColumn(this.resultColor.ColorNoExist))
                {
                    return new ColumnCopyCommand(fromCell, toCell);
                }
                else throw new ApplicationException();
            }
            else
            {
                // Narrows the target's list to the one cell at toCell's position.
                var list = toCellList.Where(a => a.Column == toCell.Column && a.Row == toCell.Row).ToList();
                return new CellCopyCommand(list, fromCell.Range, list.GetRange(), this.resultColor);
            }
        }

        /// <summary>
        /// Both block copies are guarded by the same flags as the single-cell copies.
        /// </summary>
        internal void CopyUpBlock()
        {
            if (!CanCopyUp) return;
            copyUpDownBlock(new ResultCell(excel.ActiveCell, this), new ResultCell(excel.ActiveCell.Offset[-1, 0], this));
        }

        public void CopyDownBlock()
        {
            if (!CanCopyDown) return;
            copyUpDownBlock(new ResultCell(excel.ActiveCell, this), new ResultCell(excel.ActiveCell.Offset[1, 0], this));
        }

        private void copyUpDownBlock(ResultCell fromCell, ResultCell toCell)
        {
            var fromFileIndex = fromCell.GetFileIndex();
            var toFileIndex = toCell.GetFileIndex();

            // The block variants take the same three paths as createCopyCommand, but copy the whole
            // coloured run instead of one cell. When the row or column is marked but neither check
            // matches, nothing is done.
            if (this.GetProjectPageModel().GetProjectPageFile(toFileIndex).IsAreaNothing)
            {
                // In the no-area case, the target list is the target file's ColorNoExist cells.
                var toCellList = resultColor.ListNoExist[toFileIndex];
                var fromRangeTask = Task.Run(() => this.resultColor.ListAdd[fromFileIndex].GroupBy(a => a.Row).Select(a => a.First().GetEntireRow()).ToArray());
                var toRangeTask = Task.Run(() => toCellList.GroupBy(a => a.Row).Select(a => a.First().GetEntireRow()).ToArray());
                var cmd = new CellCopyCommand(toCellList, this.excel.Union2(fromRangeTask.Result), this.excel.Union2(toRangeTask.Result), this.resultColor);
                this.undoRedo.Do(cmd);
            }
            else if (fromCell.IsColor(this.resultColor.ColorNoExist) || toCell.IsColor(this.resultColor.ColorNoExist))
            {
                if (fromCell.IsColorRow(this.resultColor.ColorNoExist) || toCell.IsColorRow(this.resultColor.ColorNoExist))
                {
                    var cmd = new BlockRowsCopyCommand(fromCell, toCell);
                    this.undoRedo.Do(cmd);
                }
                else if (fromCell.IsColorColumn(this.resultColor.ColorNoExist) || toCell.IsColorColumn(this.resultColor.ColorNoExist))
                {
                    var cmd = new BlockColumnsCopyCommand(fromCell, toCell);
                    this.undoRedo.Do(cmd);
                }
            }
            else
            {
                // rowSpan is +1 for a downward copy and -1 for an upward one. It becomes the scan
                // direction, and region.Item2 is read as the matching target cells.
                var rowSpan = toCell.Row - fromCell.Row;
                var region = resultColor.GetCurrentRegion(fromCell.Range, rowSpan);

                var fromCellList = region.Item1;
                var fromRange = this.excel.Union2(fromCellList.Select(a => a.Range).ToArray());

                var toCellList = region.Item2;

                var cmd = new CellCopyCommand(toCellList, fromRange, toCellList.GetRange(), this.resultColor);
                this.undoRedo.Do(cmd);
            }

            // Unlike CopyUp and CopyDown, the block copies redraw both panes themselves after the
            // command runs.
            updatePanelLocation(true, true);
            updatePanelDiff();
            updateEnable();
        }

        private Excel.Range getResultEntireRow(Excel.Range target)
        {
            return this.sheet.Range[this.sheet.Cells[target.Row, firstCell.Column], this.sheet.Cells[target.Row, lastCell.Column]];
        }

        private Excel.Range getResultEntireColumn(Excel.Range target)
        {
            int fileIndex = target.GetFileIndex(ThreeWay);
            // Gathers every result cell in the target's column that belongs to the same file. In a
            // three-way sheet, that is one row in each block.
            return excel.Union2(resultRange.Cast<Excel.Range>().Where(a => a.Column == target.Column && fileIndex == a.GetFileIndex(ThreeWay)).ToArray());
        }

        public string GetOptionName()
        {
            // The option text is whatever value sits in the cell just below the diff root.
            return this.diffRoot.Offset[1, 0].Value;
        }

        /// <summary>
        /// Copy系のボタンの有効無効を更新します
        /// </summary>
        private void updateEnable()
        {
            // Called after selection changes, value changes and copies. It sets every Can flag and
            // Reason string from the active cell.
            var activeCell = new ResultCell(excel.ActiveCell, this);

            try
            {
                // Outside the result range, all three actions are off and share the out-of-range
                // reason.
                if (excel.Intersect(this.resultRange, activeCell.Range) == null)
                {
                    CanMoveOrg = false;
                    CanCopyUp = false;
                    CanCopyDown = false;

                    CanMoveOrgReason = Resources.superTipOutOfResultRange;
                    CanCopyUpReason = Resources.superTipOutOfResultRange;
                    CanCopyDownReason = Resources.superTipOutOfResultRange;

                    return;
                }

                // While a merge is in progress, Item2 is compared with the neighbour's file index.
                // A copy is only allowed into that same file.
                var mergeIndex = resultColor.GetFileIndexMerge();

                var fileIndex = activeCell.GetFileIndex();
                // The row below and the row above the active cell are the copy targets for
                // CopyDown and CopyUp.
                var nextCell = activeCell.Offset(1, 0);
                var nextFileIndex = nextCell.GetFileIndex();
                var prevCell = activeCell.Offset(-1, 0);
                var prevFileIndex = prevCell.GetFileIndex();

                var isColor = activeCell.IsColor(resultColor.ColorNoExist);

                // Reasons are cleared before the checks. Any action left off without a new reason
                // shows an empty text.
                CanMoveOrgReason = "";
                CanCopyUpReason = "";
                CanCopyDownReason = "";

                // A cell with no original row or column cannot be traced back to the original
                // book.
                if (activeCell.GetOrgRow() <= 0 || activeCell.GetOrgColumn() <= 0)
                {
                    CanMoveOrg = false;
                    CanMoveOrgReason = Resources.superTipDel;
                }
                else
                {
                    CanMoveOrg = true;
                }

                // A cell that cannot be pasted blocks both directions, whatever file it belongs
                // to.
                if (!activeCell.IsPastable())
                {
                    CanCopyUp = false;
                    CanCopyDown = false;
                    CanCopyUpReason = Resources.superTipNoChange;
                    CanCopyDownReason = Resources.superTipNoChange;
                }
                else if (fileIndex == 0) // 原本
                {
                    // The first file has no row above it in its block. The down copy is refused
                    // when both cells are marked as not existing, or when a merge into another
                    // file is under way.
                    CanCopyUp = false;
                    if (isColor && nextCell.IsColor(resultColor.ColorNoExist))
                    {
                        CanCopyDown = false;
                        CanCopyDownReason = Resources.superTipDelDel;
                    }
                    else if (mergeIndex == null || mergeIndex?.Item2 == nextFileIndex)
                    {
                        CanCopyDown = true;
                    }
                    else
                    {
                        CanCopyDown = false;
                        CanCopyDownReason = Resources.superTipDiffFile;
                    }
                }
                else if (fileIndex == 1) // 修正前
                {
                    if (isColor && prevCell.IsColor(resultColor.ColorNoExist))
                    {
                        CanCopyUp = false;
                        CanCopyUpReason = Resources.superTipDelDel;
                    }
                    else if (mergeIndex == null || mergeIndex?.Item2 == prevFileIndex)
                    {
                        CanCopyUp = true;
                    }
                    else
                    {
                        CanCopyUp = false;
                        CanCopyUpReason = Resources.superTipDiffFile;
                    }

                    // In a two-way sheet the second file is the last row of the block, so nothing
                    // lies below it.
                    if (!ThreeWay)
                    {
                        CanCopyDown = false;
                    }
                    else if (isColor && nextCell.IsColor(resultColor.ColorNoExist))
                    {
                        CanCopyDown = false;
                        CanCopyDownReason = Resources.superTipDelDel;
                    }
                    else if (mergeIndex == null || mergeIndex?.Item2 == nextFileIndex)
                    {
                        CanCopyDown = true;
                    }
                    else
                    {
                        CanCopyDown = false;
                        CanCopyDownReason = Resources.superTipDiffFile;
                    }
                }
                else if (fileIndex == 2) // 修正後
                {
                    if (isColor && prevCell.IsColor(resultColor.ColorNoExist))
                    {
                        CanCopyUp = false;
                        CanCopyUpReason = Resources.superTipDelDel;
                    }
                    else if (mergeIndex == null || mergeIndex?.Item2 == prevFileIndex)
                    {
                        CanCopyUp = true;
                    }
                    else
                    {
                        CanCopyUp = false;
                        CanCopyUpReason = Resources.superTipDiffFile;
                    }
                    // The third file is always the last row of its block, so down is never
                    // offered. An exception anywhere above leaves whichever flags were already
                    // set.
                    CanCopyDown = false;
                }
            }
            catch (Exception)
            {
                // Excel のプロパティ取得できなかった場合など
            }
        }

        private void ResultColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CanSaveSheet = resultColor.IsMerged;
        }

        /// <summary>
        /// プロパティの変更を通知します。
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes a notification with no subscribers do nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
