/*
 * Reads the diff legend colors from the result sheet, sorts the result range's cells into per-file
 * lists by their fill color, and draws those lists as a small overview bitmap. Add, change and
 * missing colors each have a thinned variant that marks cells picked for copying at merge, and the
 * IsMerged flags report, per file, whether any thinned cell exists. GetResultImage must run first:
 * it fills the lists when the sheet has changes and clears NeedUpdateListCell, and the other
 * queries read those lists. GetListCell, ExceptRange and ConcatRange choose a list by the color of
 * a given Range and edit it. GetCurrentRegion uses the same lists to grow a rectangular block of
 * like-colored cells around a selection and pair it with the block rowOffset rows away.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using ExcelDiff;
using ExcelDiffTool.Extentions;
using Microsoft.Office.Interop.Excel;

namespace ExcelDiffTool.Models
{
    /// <summary>
    /// カラー変換
    /// </summary>
    public class ResultColor : INotifyPropertyChanged
    {
        #region fields
        /// <summary>
        /// Copied once from the sheet's ChangeFlag. When false, no lists are built, the image is a
        /// blank 100x100 bitmap, and GetColoredList, GetMergeRange and GetFileIndexMerge return
        /// null.
        /// </summary>
        private bool changeFlag;
        private ResultSheet resultSheet;
        /// <summary>
        /// Holds the legend cells that the constructor reads the colors from.
        /// </summary>
        private _Worksheet sheet;
        /// <summary>
        /// The compared area; its size sets the bitmap size, and its first and last cells bound the
        /// GetCurrentRegion scans.
        /// </summary>
        private Range resultRange;
        /// <summary>
        /// Its row sets the vertical offset of every rectangle in the overview image.
        /// </summary>
        private Range diffRoot;
        #endregion

        #region events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region property

        private bool _IsMerged1;
        public bool IsMerged1
        {
            get { return _IsMerged1; }
            private set
            {
                if (_IsMerged1 == value)
                    return;
                _IsMerged1 = value;
                // Raising "IsMerged" as well keeps bindings to the computed IsMerged property
                // current, since that property has no setter to raise it.
                OnPropertyChanged("IsMerged");
                OnPropertyChanged("IsMerged1");
            }
        }

        private bool _IsMerged2;
        public bool IsMerged2
        {
            get { return _IsMerged2; }
            private set
            {
                if (_IsMerged2 == value)
                    return;
                _IsMerged2 = value;
                OnPropertyChanged("IsMerged");
                OnPropertyChanged("IsMerged2");
            }
        }

        private bool _IsMerged3;
        public bool IsMerged3
        {
            get { return _IsMerged3; }
            private set
            {
                if (_IsMerged3 == value)
                    return;
                _IsMerged3 = value;
                OnPropertyChanged("IsMerged");
                OnPropertyChanged("IsMerged3");
            }
        }

        public bool IsMerged
        {
            get { return IsMerged1 || IsMerged2 || IsMerged3; }
        }

        /// <summary>
        /// Starts true so that the first GetResultImage scans the cells; setting it back to true
        /// forces the next call to rescan.
        /// </summary>
        private bool _NeedUpdateListCell = true;
        public bool NeedUpdateListCell
        {
            get
            {
                return _NeedUpdateListCell;
            }
            set
            {
                if (_NeedUpdateListCell == value)
                    return;
                _NeedUpdateListCell = value;
                OnPropertyChanged("NeedUpdateListCell");
            }
        }
        #endregion
        /// <summary>
        /// Copies the sheet's flags and ranges, then reads one block of legend colors per file.
        /// </summary>
        public ResultColor(ResultSheet resultSheet)
        {
            this.resultSheet = resultSheet;
            sheet = resultSheet.sheet;
            resultRange = resultSheet.resultRange;
            diffRoot = resultSheet.diffRoot;
            this.ThreeWay = resultSheet.ThreeWay;
            changeFlag = resultSheet.ChangeFlag;
            // Legend blocks are four rows apart, starting at row 2. File 0 reads rows 2 and 3,
            // file 1 rows 6 and 7, file 2 rows 10 and 11; column 2 holds the add colors and column
            // 3 the change colors.
            var n = 2;
            // In two-way mode only two blocks are read, so slot 2 of each color array keeps the
            // default Color.
            for (int i = 0, len = ThreeWay ? 3 : 2; i < len; ++i)
            {
                ColorAdd[i] = ColorTranslator.FromWin32((int)sheet.Cells[n, 2].Interior.Color);
                ColorFontAdd[i] = ColorTranslator.FromWin32((int)sheet.Cells[n + 1, 2].Font.Color);
                ColorChange[i] = ColorTranslator.FromWin32((int)sheet.Cells[n, 3].Interior.Color);
                ColorFontChange[i] = ColorTranslator.FromWin32((int)sheet.Cells[n + 1, 3].Font.Color);
                // The thinned variants are derived rather than read, so they follow whatever the
                // legend fill is.
                ColorAdd2[i] = ColorAdd[i].ThinDownColor();
                ColorChange2[i] = ColorChange[i].ThinDownColor();
                n += 4;
            }
            // The missing-cell color comes from a single legend cell and is shared by all files;
            // the lists for it are told apart by each cell's file index instead.
            ColorNoExist = ColorTranslator.FromWin32((int)sheet.Cells[1, 2].Interior.Color);
            ColorFontNoExist = ColorTranslator.FromWin32((int)sheet.Cells[1, 2].Font.Color);
            ColorNoExist2 = ColorNoExist.ThinDownColor();
        }
        #region colors
        /// <summary>
        /// Decides whether two or three legend blocks are read and whether a block row is two or
        /// three sheet rows high.
        /// </summary>
        public bool ThreeWay;
        /// <summary>
        /// Each color array is indexed by file index 0 to 2.
        /// </summary>
        public Color[] ColorAdd = new Color[3];
        public Color[] ColorChange = new Color[3];
        public Color ColorNoExist;

        public Color[] ColorAdd2 = new Color[3];
        public Color[] ColorChange2 = new Color[3];
        public Color ColorNoExist2;

        public Color[] ColorFontAdd = new Color[3];
        public Color[] ColorFontChange = new Color[3];
        public Color ColorFontNoExist;
        #endregion
        #region List
        /// <summary>
        /// Each slot is null until GetResultImage fills it while changeFlag is true; each later
        /// query and edit reads these slots.
        /// </summary>
        public List<ResultCell>[] ListAdd = new List<ResultCell>[3];
        public List<ResultCell>[] ListChange = new List<ResultCell>[3];
        public List<ResultCell>[] ListNoExist = new List<ResultCell>[3];

        public List<ResultCell>[] ListAdd2 = new List<ResultCell>[3];
        public List<ResultCell>[] ListChange2 = new List<ResultCell>[3];
        public List<ResultCell>[] ListNoExist2 = new List<ResultCell>[3];
        #endregion
        #region get
        /// <summary>
        /// 差分の各セル色から結果画像を作成する
        /// </summary>
        public Image GetResultImage()
        {
            // Rebuilds the lists only when NeedUpdateListCell is set, then always redraws the
            // image from whatever the lists hold.
            return MyStopwatch.Measure("UpdateImage", () =>
            {
                if (NeedUpdateListCell)
                {
                    if (changeFlag)
                    {
                        var cells = CellColorList.GetCellColors(resultRange, resultSheet);
                        // Each iteration writes only its own slot i. updateMerged may raise
                        // PropertyChanged from a Parallel.For worker thread.
                        Parallel.For(0, 3, i =>
                        {
                            // Add and change lists are matched by color alone, with no file-index
                            // filter. The missing list is filtered by file index because that
                            // color is shared by all files.
                            ListAdd[i] = cells.Where(a => a.Color.ToArgb() == ColorAdd[i].ToArgb()).ToList();
                            ListChange[i] = cells.Where(a => a.Color.ToArgb() == ColorChange[i].ToArgb()).ToList();
                            ListNoExist[i] = cells.Where(a => a.Color.ToArgb() == ColorNoExist.ToArgb() && a.GetFileIndex() == i).ToList();

                            // A thinned color from any file counts, so a cell in file i copied
                            // from another file still lands in slot i.
                            ListAdd2[i] = cells.Where(a => ColorAdd2.Any(b => a.Color.ToArgb() == b.ToArgb()) && a.GetFileIndex() == i).ToList();
                            ListChange2[i] = cells.Where(a => ColorChange2.Any(b => a.Color.ToArgb() == b.ToArgb()) && a.GetFileIndex() == i).ToList();
                            ListNoExist2[i] = cells.Where(a => a.Color.ToArgb() == ColorNoExist2.ToArgb() && a.GetFileIndex() == i).ToList();

                            updateMerged(i);
                        });
                    }
                    // Cleared even when changeFlag is false, so a sheet without changes is never
                    // rescanned here.
                    NeedUpdateListCell = false;
                }
                return getResultImage();
            });
        }

        /// <summary>
        /// Sets a file's merged flag from whether any of its three thinned lists is non-empty; a
        /// null slot counts as empty.
        /// </summary>
        private void updateMerged(int i)
        {
            //マージしているか
            var isMerged = (ListAdd2[i] != null && ListAdd2[i].Any())
                            || (ListChange2[i] != null && ListChange2[i].Any())
                            || (ListNoExist2[i] != null && ListNoExist2[i].Any());
            // Only indexes 0 to 2 map to a flag; any other index changes nothing.
            switch (i)
            {
                default:
                    break;
                case 0:
                    IsMerged1 = isMerged;
                    break;
                case 1:
                    IsMerged2 = isMerged;
                    break;
                case 2:
                    IsMerged3 = isMerged;
                    break;
            }
        }

        /// <summary>
        /// リストを画像に変換
        /// </summary>
        private Image getResultImage()
        {
            // Queues one (brush, rectangle) pair per listed cell from three tasks, then draws each
            // brush's rectangles in one call.
            return MyStopwatch.Measure(string.Format("getResultImage({0})", sheet.Name), () =>
            {
                if (changeFlag)
                {
                    var rowCount = resultRange.Rows.Count;
                    var colCount = resultRange.Columns.Count;
                    // A dimension under 1000 cells is drawn at 10 px per cell; a larger one at 1 px
                    // per cell. For example, 50 columns by 200 rows gives a 500x2000 bitmap, 50 by
                    // 3000 gives 500x3000, and 2000 by 3000 gives 2000x3000.
                    var resultImage = new Bitmap(colCount < 1000 ? colCount * 10 : colCount,
                                                 rowCount < 1000 ? rowCount * 10 : rowCount);
                    // This is 10 or 1 pixels, following the size rule above.
                    var cellWidth = (float)resultImage.Width / colCount;
                    var cellHeight = (float)resultImage.Height / rowCount;
                    var cellWidthInt = (int)cellWidth;
                    var cellHeightInt = (int)cellHeight;
                    // A cell maps to x = (Column - 2) * cellWidth and y = (Row - diffRoot.Row - 2)
                    // * cellHeight. For example, with diffRoot at row 5, the cell at row 9, column
                    // 4 of a small range is drawn at (20, 20).
                    var rowOffset = diffRoot.Row + 1;
                    var colOffset = 1;

                    // A concurrent queue is needed because three tasks and their nested parallel
                    // loops all enqueue at once.
                    var list = new ConcurrentQueue<Tuple<SolidBrush, Rectangle>>();

                    // Drawing must wait until every task has finished filling the queue.
                    Task.WaitAll(new List<Task>()
                    {
                        Task.Run(() =>
                        {
                            // Paints the add and change lists, plain and thinned, each slot in its
                            // own file's color.
                            Parallel.ForEach(new[]
                            {
                                new {Ranges = ListAdd, colors = ColorAdd}, new {Ranges = ListAdd2, colors = ColorAdd2},
                                new {Ranges = ListChange, colors = ColorChange}, new {Ranges = ListChange2, colors = ColorChange2}
                            }, data =>
                            {
                                Parallel.For(0, 3, i =>
                                {
                                    // One brush per slot is shared by all of that slot's
                                    // rectangles, which lets the drawing step group the pairs by
                                    // brush object.
                                    var brush = new SolidBrush(data.colors[i]);
                                    Parallel.ForEach(data.Ranges[i],colRange => list.Enqueue(Tuple.Create(brush, new Rectangle((int)((colRange.Column - colOffset - 1) * cellWidth), (int)((colRange.Row - rowOffset - 1) * cellHeight), cellWidthInt, cellHeightInt))));
                                });
                            });
                        }),
                        Task.Run(() =>
                        {
                            // Repaints every thinned cell in the thinned color of the copy source
                            // file. This is skipped when no cell is marked or the source index is
                            // negative.
                            var mergeIndex = GetFileIndexMerge();
                            if(mergeIndex == null || mergeIndex.Item1 < 0)
                                return;
                            Parallel.ForEach(new[]
                            {
                                new {Ranges = ListAdd2, colors = ColorAdd2},
                                new {Ranges = ListChange2, colors = ColorChange2}
                            }, data =>
                            {
                                Parallel.For(0, 3, i =>
                                {
                                    // Item1 is the copy source's file index, so all three slots
                                    // use the same color but still get separate brush objects.
                                    var brush = new SolidBrush(data.colors[mergeIndex.Item1]);
                                    Parallel.ForEach(data.Ranges[i],
                                        colRange => list.Enqueue(Tuple.Create(brush,
                                            new Rectangle((int)((colRange.Column - colOffset - 1) * cellWidth),
                                                (int)((colRange.Row - rowOffset - 1) * cellHeight), cellWidthInt,
                                                cellHeightInt))));
                                });
                            });
                        }),
                        Task.Run(() =>
                        {
                            // Missing cells use a single shared color, so one brush per list array
                            // serves all three slots.
                            Parallel.ForEach(new[]
                            {
                                new {Ranges = ListNoExist, color = ColorNoExist},
                                new {Ranges = ListNoExist2, color = ColorNoExist2}
                            }, data =>
                            {
                                var brush = new SolidBrush(data.color);
                                Parallel.For(0, 3, i =>
                                {
                                    Parallel.ForEach(data.Ranges[i],
                                        colRange => list.Enqueue(Tuple.Create(brush,
                                            new Rectangle((int)((colRange.Column - colOffset - 1) * cellWidth),
                                                (int)((colRange.Row - rowOffset - 1) * cellHeight), cellWidthInt,
                                                cellHeightInt))));
                                });
                            });
                        }),
                    }.ToArray());
                    using (var graphics = Graphics.FromImage(resultImage))
                    {
                        // The white base stays visible wherever no listed cell is drawn.
                        graphics.FillRectangle(Brushes.White, graphics.VisibleClipBounds);

                        // SolidBrush groups by object identity, so there is one FillRectangles
                        // call per created brush. Each brush is disposed once its rectangles are
                        // drawn.
                        foreach (var a in list.GroupBy(a => a.Item1).Select(a => new { Brush = a.Key, Rects = a.Select(b => b.Item2) }))
                        {
                            graphics.FillRectangles(a.Brush, a.Rects.ToArray());
                            a.Brush.Dispose();
                        }
                    }
                    return resultImage;
                }
                else
                {
                    // A sheet without changes still yields a usable, all-white 100x100 image.
                    var image = new Bitmap(100, 100);
                    var graphics = Graphics.FromImage(image);
                    graphics.FillRectangle(Brushes.White, graphics.VisibleClipBounds);
                    graphics.Dispose();
                    return image;
                }
            });
        }

        /// <summary>
        /// Flattens every list into one sequence, or returns null when the sheet has no changes.
        /// The lists must already be filled by GetResultImage.
        /// </summary>
        public IEnumerable<ResultCell> GetColoredList()
        {
            if (!changeFlag)
                return null;

            // Order is add, thinned add, change, thinned change, missing, thinned missing, with
            // slots 0 to 2 inside each.
            return ListAdd.Concat(ListAdd2).Concat(ListChange).Concat(ListChange2).Concat(ListNoExist).Concat(ListNoExist2).SelectMany(a => a);
        }

        /// <summary>
        /// マージ時用のコピー始点開始セル番号のリストを取得
        /// </summary>
        public List<ResultCell> GetMergeRange(int fileIndex)
        {
            if (!changeFlag)
                return null;

            var result = new List<ResultCell>();
            // Tags each plain add, change or missing cell with its block row, column, list slot
            // and kind, so the cells of different files at the same logical position can be
            // grouped.
            var addData = ListAdd.Select((a, i) => a.Select(b => new { X = b.GetBlockRow(), Y = b.Column, Index = i, V = b, Diff = "Add" })).ToArray();
            var editData = ListChange.Select((a, i) => a.Select(b => new { X = b.GetBlockRow(), Y = b.Column, Index = i, V = b, Diff = "Change" })).ToArray();
            var deleteData = ListNoExist.Select((a, i) => a.Select(b => new { X = b.GetBlockRow(), Y = b.Column, Index = i, V = b, Diff = "Del" })).ToArray();

            // Grouping on (block row, column) puts the entries of files 0 and 1 for the same
            // logical cell together.
            foreach (var data in addData.SelectMany(a => a).Concat(editData.SelectMany(a => a)).Concat(deleteData.SelectMany(a => a))
                    .ToArray().GroupBy(a => new { a.X, a.Y }))
            {
                //双方存在しない場合スルー
                if (data.Any(a => a.Index == 0)
                    && data.First(a => a.Index == 0).Diff == "Change"
                    && data.Any(a => a.Index == 1)
                    && data.First(a => a.Index == 1).Diff == "Change")
                {

                }
                else if (data.Any(a => a.Index == 0)
                         && data.First(a => a.Index == 0).Diff == "Add"
                         && data.Any(a => a.Index == 1)
                         && data.First(a => a.Index == 1).Diff == "Del")
                {
                }
                else if (data.Any(a => a.Index == 0)
                   && data.First(a => a.Index == 0).Diff == "Del"
                   && data.Any(a => a.Index == 1)
                   && data.First(a => a.Index == 1).Diff == "Add")
                {

                }
                else
                {
                    // Only three pairings of files 0 and 1 pass: both Change, Add with Del, or Del
                    // with Add. For example, a group where file 0 is Add and file 1 is Change is
                    // skipped.
                    continue;
                }
                // From a passing group, only the cells whose slot equals fileIndex are returned.
                result.AddRange(data.Where(a => a.Index == fileIndex).Select(a => a.V));
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Selection開始位置の色に対応したResultを取得する
        /// </summary>
        public Tuple<List<ResultCell>, List<ResultCell>> GetCurrentRegion(Range fromCell, int rowOffset)
        {
            // The paired cell sits rowOffset sheet rows below fromCell in the same column; the
            // scans below keep this offset for every row.
            Range toCell = fromCell.Offset[rowOffset];

            var fromFileIndex = fromCell.GetFileIndex(ThreeWay);
            var toFileIndex = toCell.GetFileIndex(ThreeWay);
            var blockRowHeight = ThreeWay ? 3 : 2;
            int fromRow = fromCell.Row;
            int fromColumn = fromCell.Column;

            // The first and last cells of the result range bound all four scans.
            Range firstCell = resultRange[1] as Range;
            Range lastCell = resultRange[resultRange.Count] as Range;
            // Each side searches only the list that matches its own cell's color, so the region
            // grows only over cells of that color or over missing cells.
            var fromRanges = GetListCell(fromCell);
            var toRanges = GetListCell(toCell);
            var fromNoExist = ListNoExist[fromFileIndex];
            var toNoExist = ListNoExist[toFileIndex];
            var fs = new List<ResultCell>();
            var ts = new List<ResultCell>();
            // Seeds both results with the selected cell and its paired cell.
            fs.Add(fromRanges.Where(a => a.Row == fromRow && a.Column == fromColumn).FirstOrDefault());
            ts.Add(toRanges.Where(a => a.Row == fromRow + rowOffset && a.Column == fromColumn).FirstOrDefault());
            // These record how many columns the selected row reaches to the left and right; every
            // further block row must span the same width to be added.
            int skipLeft = 0, maxRight = 0;
            // Walks left until a column has no matching pair; for example, matches at columns 4
            // and 3 from column 5 give skipLeft = 2.
            for (var i = fromColumn - 1; i >= firstCell.Column; i--)
            {
                var data = _getCellData(fromRanges, toRanges, fromNoExist, toNoExist, fromRow, i, fromRow + rowOffset, i, eDirection.Horitontal);
                if (data == null)
                    break;

                fs.Add(data.Item1);
                ts.Add(data.Item2);

                skipLeft++;
            }
            for (var i = fromColumn + 1; i <= lastCell.Column; i++)
            {
                var data = _getCellData(fromRanges, toRanges, fromNoExist, toNoExist, fromRow, i, fromRow + rowOffset, i, eDirection.Horitontal);
                if (data == null)
                    break;

                fs.Add(data.Item1);
                ts.Add(data.Item2);

                maxRight++;
            }


            // Steps up one block row at a time and adds a row only if the centre column and every
            // column from fromColumn - skipLeft to fromColumn + maxRight match.
            for (var i = fromRow - blockRowHeight; i >= firstCell.Row; i -= blockRowHeight)
            {
                var f = new List<ResultCell>();
                var t = new List<ResultCell>();

                var data = _getCellData(fromRanges, toRanges, fromNoExist, toNoExist, i, fromColumn, i + rowOffset, fromColumn, eDirection.Vertical);
                if (data == null) break;

                f.Add(data.Item1);
                t.Add(data.Item2);
                var result = true;
                // This loop starts at fromColumn again, so the centre cell is added twice;
                // Distinct at the end collapses that repeat.
                for (var j = fromColumn; j >= fromColumn - skipLeft; j--)
                {
                    var data2 = _getCellData(fromRanges, toRanges, fromNoExist, toNoExist, i, j, i + rowOffset, j, eDirection.Vertical);
                    if (data2 == null) { result = false; break; }

                    f.Add(data2.Item1);
                    t.Add(data2.Item2);
                }
                if (result)
                {
                    for (var j = fromColumn; j <= fromColumn + maxRight; j++)
                    {
                        var data3 = _getCellData(fromRanges, toRanges, fromNoExist, toNoExist, i, j, i + rowOffset, j, eDirection.Vertical);
                        if (data3 == null) { result = false; break; }
                        f.Add(data3.Item1);
                        t.Add(data3.Item2);
                    }
                }
                // A partial row is dropped whole and ends the upward scan, keeping the region
                // rectangular.
                if (!result) break;

                fs.AddRange(f);
                ts.AddRange(t);
            }

            // Same as the upward scan but moving down; the side loops start beside fromColumn, so
            // the centre cell is added only once.
            for (var i = fromRow + blockRowHeight; i <= lastCell.Row; i += blockRowHeight)
            {
                var f = new List<ResultCell>();
                var t = new List<ResultCell>();

                var data = _getCellData(fromRanges, toRanges, fromNoExist, toNoExist, i, fromColumn, i + rowOffset, fromColumn, eDirection.Vertical);
                if (data == null) break;

                f.Add(data.Item1);
                t.Add(data.Item2);
                var result = true;
                for (var j = fromColumn - 1; j >= fromColumn - skipLeft; j--)
                {
                    var data2 = _getCellData(fromRanges, toRanges, fromNoExist, toNoExist, i, j, i + rowOffset, j, eDirection.Vertical);
                    if (data2 == null) { result = false; break; }

                    f.Add(data2.Item1);
                    t.Add(data2.Item2);
                }
                if (result)
                {
                    for (var j = fromColumn + 1; j <= fromColumn + maxRight; j++)
                    {
                        var data3 = _getCellData(fromRanges, toRanges, fromNoExist, toNoExist, i, j, i + rowOffset, j, eDirection.Vertical);
                        if (data3 == null) { result = false; break; }
                        f.Add(data3.Item1);
                        t.Add(data3.Item2);
                    }
                }
                if (!result) break;

                fs.AddRange(f);
                ts.AddRange(t);
            }

            // Distinct drops repeats and the sort gives row-major order. The two lists are built
            // in step, so they stay aligned when both sides have the same cells.
            return new Tuple<List<ResultCell>, List<ResultCell>>(fs.Distinct().OrderBy(a => a.Row).ThenBy(a => a.Column).ToList(),
                                                             ts.Distinct().OrderBy(a => a.Row).ThenBy(a => a.Column).ToList());
        }
        /// <summary>
        /// Chooses which missing-line test _getCellData uses: Horitontal checks whole columns,
        /// Vertical checks whole rows.
        /// </summary>
        enum eDirection
        {
            Vertical, Horitontal
        }
        /// <summary>
        /// セル範囲決定に使用する
        /// </summary>
        /// <param name="fromRanges">何かのリスト</param>
        /// <param name="toRanges">何かのリスト</param>
        /// <param name="fromNoExist">消失行・列</param>
        /// <param name="toNoExist">追加行・列</param>
        /// <param name="fromRow">調査対象行</param>
        /// <param name="fromColumn">調査対象列</param>
        /// <param name="toRow">調査対象行</param>
        /// <param name="toColumn">調査対象列</param>
        /// <param name="direction">垂直or水平</param>
        private Tuple<ResultCell, ResultCell> _getCellData(List<ResultCell> fromRanges, List<ResultCell> toRanges,
            List<ResultCell> fromNoExist, List<ResultCell> toNoExist,
            int fromRow, int fromColumn, int toRow, int toColumn, eDirection direction)
        {
            // Returns the pair only when both positions resolve to a cell; a null result tells the
            // scans in GetCurrentRegion to stop.
            var fromCell = fromRanges.Where(a => a.Row == fromRow && a.Column == fromColumn).FirstOrDefault();
            if (fromCell == null)
            {
                //垂直方向の場合は消失行に含まれているか
                //行垂直の場合は消失列に基準セルが含まれている
                if ((direction == eDirection.Horitontal && fromNoExist.IsEntireColumn(fromColumn)) ||
                            (direction == eDirection.Vertical && fromNoExist.IsEntireRow(fromRow)))
                {
                    // A cell missing from the colored list still counts if it lies on a line that
                    // fromNoExist covers entirely; the cell itself is then taken from fromNoExist.
                    fromCell = fromNoExist.Where(a => a.Row == fromRow && a.Column == fromColumn).FirstOrDefault();
                    if (fromCell == null) return null;
                }
                else
                    return null;
            }
            // The to cell is looked up the same way, with the IsEntire test run on fromNoExist and
            // the fallback cell taken from toNoExist.
            var toCell = toRanges.Where(a => a.Row == toRow && a.Column == toColumn).FirstOrDefault();
            if (toCell == null)
            {
                //垂直方向の場合は消失行に含まれているか
                //行垂直の場合は消失列に基準セルが含まれている
                if ((direction == eDirection.Horitontal && fromNoExist.IsEntireColumn(toColumn)) ||
                            (direction == eDirection.Vertical && fromNoExist.IsEntireRow(toRow)))
                {
                    toCell = toNoExist.Where(a => a.Row == toRow && a.Column == toColumn).FirstOrDefault();
                    if (toCell == null) return null;
                }
                else
                    return null;
            }
            return new Tuple<ResultCell, ResultCell>(fromCell, toCell);
        }

        /// <summary>
        /// Chooses the color a cell takes after content is copied from fromRange onto toRange,
        /// based on toRange's current color. The checks run in order, and a color that matches none
        /// of them throws.
        /// </summary>
        public Color GetEditColor(Range fromRange, Range toRange)
        {
            var toFileIndex = toRange.GetFileIndex(ThreeWay);
            var fromFileIndex = fromRange.GetFileIndex(ThreeWay);
            // A missing or already copied-into target becomes the source file's thinned add color.
            // For example, copying from file 0 onto a missing cell gives ColorAdd2[0].
            if (toRange.IsColor(ColorNoExist) || toRange.IsColor(ColorAdd2[fromFileIndex]))
            {
                return ColorAdd2[fromFileIndex];
            }
            // A target colored as an add in its own file, or already thinned missing, becomes the
            // thinned missing color.
            if (toRange.IsColor(ColorAdd[toFileIndex]) || toRange.IsColor(ColorNoExist2))
            {
                return ColorNoExist2;
            }
            // A changed target becomes the source file's thinned change color.
            if (toRange.IsColor(ColorChange[toFileIndex]) || toRange.IsColor(ColorChange2[fromFileIndex]))
            {
                return ColorChange2[fromFileIndex];
            }
            throw new ApplicationException();
        }
        /// <summary>
        /// Removes the given cells from the list chosen by the target's color, then refreshes that
        /// file's merged flag. An unknown color throws before any list changes.
        /// </summary>
        public void ExceptRange(Range target, List<ResultCell> list)
        {
            var fileIndex = target.GetFileIndex(ThreeWay);
            if (target.IsColor(ColorNoExist))
            {
                // Except also drops duplicates, so the resulting list holds each cell at most
                // once.
                ListNoExist[fileIndex] = ListNoExist[fileIndex].Except(list).ToList();
            }
            else if (target.IsColor(ColorAdd[fileIndex]))
            {
                ListAdd[fileIndex] = ListAdd[fileIndex].Except(list).ToList();
            }
            else if (target.IsColor(ColorChange[fileIndex]))
            {
                ListChange[fileIndex] = ListChange[fileIndex].Except(list).ToList();
            }
            else if (target.IsColor(ColorNoExist2))
            {
                ListNoExist2[fileIndex] = ListNoExist2[fileIndex].Except(list).ToList();
            }
            else if (ColorAdd2.Any(a => target.IsColor(a)))
            {
                ListAdd2[fileIndex] = ListAdd2[fileIndex].Except(list).ToList();
            }
            else if (ColorChange2.Any(a => target.IsColor(a)))
            {
                ListChange2[fileIndex] = ListChange2[fileIndex].Except(list).ToList();
            }
            else
            {
                throw new ApplicationException();
            }

            updateMerged(fileIndex);
        }
        /// <summary>
        /// Appends the given cells to the list chosen by the target's color, re-sorts it and
        /// refreshes the merged flag. The colors are tested in the same order as in GetListCell.
        /// </summary>
        public void ConcatRange(Range target, List<ResultCell> list)
        {
            var fileIndex = target.GetFileIndex(ThreeWay);
            if (target.IsColor(ColorNoExist))
            {
                ListNoExist[fileIndex] = ListNoExist[fileIndex].Concat(list).ToList();
            }
            else if (target.IsColor(ColorAdd[fileIndex]))
            {
                ListAdd[fileIndex] = ListAdd[fileIndex].Concat(list).ToList();
            }
            else if (target.IsColor(ColorChange[fileIndex]))
            {
                ListChange[fileIndex] = ListChange[fileIndex].Concat(list).ToList();
            }
            else if (target.IsColor(ColorNoExist2))
            {
                ListNoExist2[fileIndex] = ListNoExist2[fileIndex].Concat(list).ToList();
            }
            else if (ColorAdd2.Any(a => target.IsColor(a)))
            {
                ListAdd2[fileIndex] = ListAdd2[fileIndex].Concat(list).ToList();
            }
            else if (ColorChange2.Any(a => target.IsColor(a)))
            {
                ListChange2[fileIndex] = ListChange2[fileIndex].Concat(list).ToList();
            }
            else
            {
                throw new ApplicationException();
            }
            // The groupings at merge read runs in sheet order, as a fresh scan gives them.
            GetListCell(target).Sort((a, b) => a.Row != b.Row ? a.Row.CompareTo(b.Row) : a.Column.CompareTo(b.Column));

            updateMerged(fileIndex);
        }

        /// <summary>
        /// Returns the live stored list rather than a copy, so in-place changes such as the sort in
        /// ConcatRange change the state. Missing is checked before add and change, and plain before
        /// thinned.
        /// </summary>
        public List<ResultCell> GetListCell(Range target)
        {
            var fileIndex = target.GetFileIndex(ThreeWay);
            if (target.IsColor(ColorNoExist))
            {
                return ListNoExist[fileIndex];
            }
            else if (target.IsColor(ColorAdd[fileIndex]))
            {
                return ListAdd[fileIndex];
            }
            else if (target.IsColor(ColorChange[fileIndex]))
            {
                return ListChange[fileIndex];
            }
            else if (target.IsColor(ColorNoExist2))
            {
                return ListNoExist2[fileIndex];
            }
            else if (ColorAdd2.Any(a => target.IsColor(a)))
            {
                return ListAdd2[fileIndex];
            }
            else if (ColorChange2.Any(a => target.IsColor(a)))
            {
                return ListChange2[fileIndex];
            }
            throw new ApplicationException();
        }
        /// <summary>
        /// Returns the first file whose thinned add or change color equals the cell's fill, or -1
        /// when none matches.
        /// </summary>
        public int GetCopyFileIndex(Range target)
        {
            //複製するセルは判別を楽にするため、コピー先を薄い色にして表示している
            var interiorColor = target.GetInteriorColor();
            for (int fileIndex = 0; fileIndex < 3; fileIndex++)
            {
                if (ColorAdd2[fileIndex] == interiorColor)
                    return fileIndex;
                if (ColorChange2[fileIndex] == interiorColor)
                    return fileIndex;
            }
            return -1;
        }
        /// <summary>
        /// GetResultImage's drawing step uses Item1 to repaint all thinned cells in the source
        /// file's color.
        /// </summary>
        public Tuple<int, int> GetFileIndexMerge()
        {
            if (!changeFlag)
                return null;

            for (int i = 0;i < 3;i++)
            {
                // The first file with any merge-marked cell gives the result: Item1 is that cell's
                // copy source file and Item2 is the file holding it. It returns null if no cells
                // are marked, or the sheet has no difference (no lists).
                var result = new[] {ListAdd2[i], ListChange2[i], ListNoExist2[i]}
                    .SelectMany(a => a).FirstOrDefault();
                if (result != null)
                    return new Tuple<int, int>(result.GetCopyFileIndex(), i);
            }
            return null;
        }

        /// <summary>
        /// Traced from the code: the row count divided by the block height, minus the distinct
        /// columns that hold missing cells for that file. For example, 30 rows in three-way mode
        /// with missing cells in 2 columns gives 10 - 2 = 8.
        /// </summary>
        public int GetColumnCellCount(int fileIndex)
        {
            var r = resultRange.Rows.Count;
            var blockRowHeight = ThreeWay ? 3 : 2;
            return r / blockRowHeight - ListNoExist[fileIndex].Select(a => a.Column).Distinct().Count();
        }

        /// <summary>
        /// Traced from the code: the column count minus the distinct rows that hold missing cells
        /// for that file. For example, 12 columns with missing rows 5 and 7 gives 10.
        /// </summary>
        public int GetRowCellCount(int fileIndex)
        {
            var c = resultRange.Columns.Count;
            return c - ListNoExist[fileIndex].Select(a => a.Row).Distinct().Count();
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first so that an unsubscribe between the null check
            // and the call cannot cause a null invoke.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
