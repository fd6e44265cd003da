/*
 * Merges comparison results into Excel workbooks through Excel COM automation. MergeSheets checks
 * the license and checks that each target file can be opened exclusively, then runs mergeSub for
 * every result sheet. mergeSub copies the source file to a temp copy and opens it and the target
 * in one hidden Excel instance, shared through the excel field. It copies changed cells, inserts
 * and deletes rows and columns in the target, aligns the source copy, pastes the added blocks and
 * deletes the temp copy. Afterwards every non-target workbook is closed unsaved, and the instance
 * is shown with the edited targets still unsaved.
 */
using ExcelDiff;
using ExcelDiff.Models;
using ExcelDiffTool.Extentions;
using ExcelDiffTool.Models;
using ExcelDiffTool.Views;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ExcelDiffTool
{
    /// <summary>
    /// Excelマージ
    /// </summary>
    class MargeBookManager
    {
        /// <summary>
        /// 三方比較か
        /// </summary>
        private bool threeWay;
        /// <summary>
        /// Excel
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application excel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MargeBookManager()
        {
        }

        /// <summary>
        /// マージ
        /// </summary>
        /// <param name="resultSheets">比較結果シート</param>
        internal void MergeSheets(params ResultSheet[] resultSheets)
        {
            //ライセンス確認
            if (!RegTool.IsProduct())
            {
                // When the product check fails, the dialog decides whether to go on; Cancel ends
                // the merge before any file is touched.
                using (LicenseDialog form = new LicenseDialog())
                {
                    if (form.ShowDialog() == DialogResult.Cancel)
                    {
                        return;
                    }
                }
                // The first run that is not licensed records today as the install date; later runs
                // keep the stored date.
                if (RegTool.GetInstallDate() == DateTime.MinValue)
                {
                    RegTool.SetInstallDate(DateTime.Today);
                }
            }

            //保存先ファイル取得
            IEnumerable<string> toFiles = resultSheets.Select(a => a.GetProjectPageModel().GetProjectPageFile(a.resultColor.GetFileIndexMerge().Item2).FileName).Distinct();
            //複数出力警告
            if (toFiles.Count() > 1)
            {
                // More than one target file only raises a warning; the merge still goes on and
                // writes into each of them.
                MessageBox.Show(
                    Properties.Resources.msgSaveMultiFile,
                    "ExcelDiffTool",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
            //保存先がオープン済みか
            IEnumerable<string> openSaveFile = toFiles.Where(a => isBookOpened(a));
            //保存先警告
            if (openSaveFile.Any())
            {
                // A target counts as open when it can't be opened for exclusive read-write (see
                // isBookOpened); only the first such file is named, and nothing is merged.
                MessageBox.Show(
                    string.Format(Properties.Resources.msgFileOpened, openSaveFile.First()),
                    "ExcelDiffTool",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
                return;
            }
            try
            {
                //保存先出力、非保存先は元に戻す
                resultSheets.ToList().ForEach(a => mergeSub(a));
                // toFiles is a deferred query, so it is run again here; any workbook whose
                // FullName is not a target, such as a source copy still open, is closed without
                // saving.
                excel.Workbooks.Cast<Microsoft.Office.Interop.Excel.Workbook>()
                    .Where(a => !toFiles.Contains(a.FullName))
                    .ToList().ForEach(a => a.Close(false, Type.Missing, Type.Missing));

                // getBook created the instance hidden, silent and ignoring remote requests; these
                // settings are undone before it is shown. Clearing the field leaves Excel open
                // with the user, and the next merge starts a fresh instance.
                excel.DisplayAlerts = true;
                excel.IgnoreRemoteRequests = false;
                excel.Visible = true;
                excel.Activate();
                excel = null;
            }
            catch (Exception)
            {
                // On failure the instance is quit rather than shown, which discards every unsaved
                // edit in it, and the exception is passed on.
                if (excel != null)
                {
                    excel.IgnoreRemoteRequests = false;
                    excel.Quit();
                    excel = null;
                }
                throw;
            }
        }

        /// <summary>
        /// 一時ファイル作成
        /// マージにより自動作成ファイルのオープン警告を抑止する
        /// </summary>
        /// <param name="fileName">コピー元ファイル</param>
        /// <returns>作成ファイル</returns>
        /// <remarks>マージ終了後ファイルを削除すると出力ファイルが破棄される為、終了後に削除する</remarks>
        private string makeTempFile(string fileName)
        {
            //同じ拡張子の一時ファイルを生成
            string extension = Path.GetExtension(fileName);
            // The random name sits in the temp folder and keeps the source extension, so Excel
            // opens the copy in the same format.
            string filePath = string.Format("{0}{1}", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), extension);
            File.Copy(fileName, filePath);
            //作成完了待ち、100回リトライする
            int retryCount = 0;
            // The loop checks up to 101 times with 10 ms sleeps, about one second in all, then
            // throws ApplicationException and leaves whatever was copied in place.
            while (true)
            {
                if (File.Exists(filePath))
                {
                    break;
                }
                else
                {
                    Thread.Sleep(10);
                    retryCount++;
                    if (retryCount > 100)
                    {
                        throw new ApplicationException();
                    }
                }
            }
            return filePath;
        }

        /// <summary>
        /// マージ
        /// </summary>
        /// <param name="resultSheet">比較結果シート</param>
        private void mergeSub(ResultSheet resultSheet)
        {
            // The page always yields three file slots, and the indices from GetFileIndexMerge pick
            // the source and the target among them.
            ProjectPageModel pageModel = resultSheet.GetProjectPageModel();
            ProjectFileModel[] models = new int[] { 0, 1, 2 }.Select(a => pageModel.GetProjectPageFile(a)).ToArray();
            ResultColor color = resultSheet.resultColor;
            var fromTo = color.GetFileIndexMerge();
            int fromIndex = fromTo.Item1;
            // -1 means the result names no source file (only deletions are marked), so another
            // file than the target is used as the source.
            if (fromIndex == -1)
            {
                // Example: target 1 takes file 0 as its source; target 0 or 2 takes file 1.
                fromIndex = fromTo.Item2 == 1 ? 0 : 1;
            }
            int toIndex = fromTo.Item2;
            // fromModel's FileName is replaced by the temp copy below and still points at that
            // path after the copy is deleted at the end.
            ProjectFileModel fromModel = models[fromIndex];
            ProjectFileModel toModel = models[toIndex];
            threeWay = resultSheet.ThreeWay;
            //fromModelのファイルは編集を行うのでそのままのファイルを編集するのではなく、
            //一時ファイルにコピーして書き込み、最終的には削除する
            fromModel.FileName = makeTempFile(fromModel.FileName);

            //取り込み元行追加が取り込み先差分行と等しい場合
            List<ResultCell> toRangeAdd2 = color.ListAdd2[toIndex];
            List<ResultCell> toChangeRange2 = color.ListChange2[toIndex];
            List<ResultCell> toRangeNoExist2 = color.ListNoExist2[toIndex];
            // Whole-sheet case: the target has no area and its add count equals the source's add
            // count, so a fresh sheet in the target book receives every cell of the source sheet,
            // under the same name.
            if (models[toIndex].IsAreaNothing &&
                toRangeAdd2.Count == color.ListAdd[fromIndex].Count)
            {
                //シートをコピー
                Microsoft.Office.Interop.Excel._Worksheet fromSheet = getSheet(fromModel, true);
                Microsoft.Office.Interop.Excel.Workbook toBook = getBook(toModel, false);
                Microsoft.Office.Interop.Excel._Worksheet toSheet = toBook.Worksheets.Add();
                toSheet.Name = fromSheet.Name;
                // Right after the copy, the source copy's workbook is closed unsaved, so it is no
                // longer open when the temp file is deleted.
                fromSheet.Cells.CopyPaste(toSheet.Cells);
                //元ファイル閉じる
                (fromSheet.Parent as Microsoft.Office.Interop.Excel.Workbook).Close(false, Type.Missing, Type.Missing);
            }
            else
            {
                // The source copy opens read-only; the row and column edits made to it below only
                // rearrange it in memory for copying.
                Microsoft.Office.Interop.Excel._Worksheet fromSheet = getSheet(fromModel, true);

                //取込先が編集不可場合は編集可能なファイルにコピーした後操作を行う
                Microsoft.Office.Interop.Excel._Worksheet toSheet = null;
                // A target with no area gets a new sheet named like the source sheet; otherwise
                // the existing target sheet is opened writable.
                if (models[toIndex].IsAreaNothing)
                {
                    Microsoft.Office.Interop.Excel.Workbook toBook = getBook(toModel, false);
                    toSheet = toBook.Worksheets.Add();
                    toSheet.Name = fromSheet.Name;
                }
                else
                {
                    toSheet = getSheet(toModel, false);
                }
                toSheet.Select2();
                //最終行・列が変更された可能性があるので、セルの右下をクリックして領域拡張を行う
                //ただし拡張する必要がないときでも発生するので高速化ができない。
                toSheet.Cells.SpecialCells(XlCellType.xlCellTypeLastCell).Select();
                (toSheet.Cells[1, 1] as Range).Select();

                //取り込み先が変更行・列の塗りを取り消す
                List<Range> changeRanges = new List<Range>();
                // Each changed target cell is overwritten from its matching source cell, with the
                // source range expanded to the target's size; the targets are kept for the final
                // selection.
                foreach (ResultCell changeCell in toChangeRange2)
                {
                    Range orgTarget = changeCell.GetOrgRange(toSheet);
                    Range orgSource = changeCell.GetFileRange(fromIndex).GetOrgRange(fromSheet).Expand(orgTarget);
                    orgSource.CopyPaste(orgTarget);
                    changeRanges.Add(orgTarget);
                }

                //挿入・削除により元ファイルと差分を一致させる
                Dictionary<Range, Range> pasteRanges = new Dictionary<Range, Range>();
                // These hold the net count of rows and columns inserted minus deleted in the
                // target so far; later, the source side checks whether they are positive.
                int toUpperOffset = 0;
                int toLeftOffset = 0;
                //上部挿入・左側挿入
                var addRows = toRangeAdd2.GroupByOrgRowUpper();
                var noExistRows = toRangeNoExist2.GroupByOrgRow();
                // Keys are processed in ascending order so toUpperOffset holds the net shift
                // caused by the earlier inserts and deletes. Each later key is moved by that
                // amount. On the same key the delete goes first, as for columns below.
                foreach (var group in noExistRows.Concat(addRows).OrderBy(a => a.Key))
                {
                    if (addRows.Contains(group))
                    {
                        // An added group is inserted below its key row. Example: key 5, offset 2
                        // and a group spanning 3 rows insert rows 8 to 10, and the offset becomes
                        // 5.
                        Range targetRange = getOrgRange(toSheet, group.Key + toUpperOffset + 1, 1, group.Value).EntireRow;
                        toUpperOffset += targetRange.Rows.Count;
                        // The address is kept because after Insert the range object follows the
                        // shifted cells; reading the address again yields the new empty rows.
                        string targetAddress = targetRange.get_Address();
                        targetRange.EntireRow.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                        targetRange = toSheet.Range[targetAddress];
                        // The source rows are only recorded here; pasting waits until all inserts
                        // and deletes on both sheets are done.
                        Range sourceRange = group.Value.First().GetFileRange(fromIndex).GetOrgRange(fromSheet).Expand(targetRange).EntireRow;
                        sourceRange.Select2();
                        pasteRanges.Add(targetRange, sourceRange);
                    }
                    else if (noExistRows.Contains(group))
                    {
                        // A missing group is deleted at its key row itself, without the +1: key 7
                        // with offset 5 deletes from row 12, and the offset drops by the rows
                        // removed.
                        Range targetRange = getOrgRange(toSheet, group.Key + toUpperOffset, 1, group.Value).EntireRow;
                        toUpperOffset -= targetRange.Rows.Count;
                        targetRange.Delete(XlDeleteShiftDirection.xlShiftUp);
                    }
                    else
                    {
                        throw new ApplicationException();
                    }
                }
                var addColumns = toRangeAdd2.GroupByOrgColumnLeft();
                var noExistColumns = toRangeNoExist2.GroupByOrgColumn();
                // Columns follow the same pattern with toLeftOffset, and on equal keys the delete
                // comes first.
                foreach (var group in noExistColumns.Concat(addColumns).OrderBy(a => a.Key))
                {
                    if (addColumns.Contains(group))
                    {
                        Range targetRange = getOrgRange(toSheet, 1, group.Key + toLeftOffset + 1, group.Value.ToArray()).EntireColumn;
                        toLeftOffset += targetRange.Columns.Count;
                        string targetAddress = targetRange.get_Address();
                        targetRange.EntireColumn.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                        targetRange = toSheet.Range[targetAddress];
                        Range sourceRange = group.Value.First().GetFileRange(fromIndex).GetOrgRange(fromSheet).Expand(targetRange).EntireColumn;
                        pasteRanges.Add(targetRange, sourceRange);
                    }
                    else if (noExistColumns.Contains(group))
                    {
                        Range targetRange = getOrgRange(toSheet, 1, group.Key + toLeftOffset, group.Value).EntireColumn;
                        toLeftOffset -= targetRange.Columns.Count;
                        targetRange.Delete(XlDeleteShiftDirection.xlShiftToLeft);
                    }
                    else
                    {
                        throw new ApplicationException();
                    }
                }

                //対象行列データ未検出がある場合、何もしない
                if (fromIndex >= 0)
                {
                    // For the rows, only source adds or no-exists whose block row does not also
                    // occur in the target lists are taken. Blocks already handled on the target
                    // side are not adjusted twice.
                    List<ResultCell> fromRangeAdd2 =
                        color.ListAdd[fromIndex].Where(a => !toRangeAdd2.Any(b => b.GetBlockRow() == a.GetBlockRow())).ToList();
                    List<ResultCell> fromRangeNoExist2 = color.ListNoExist[fromIndex].Where(a => !toRangeNoExist2.Any(b => b.GetBlockRow() == a.GetBlockRow())).ToList();

                    // When the target gained columns, those columns are later pasted from whole
                    // source columns, so the source's rows are first aligned with the target's.
                    // Rows missing in the source are inserted and rows added in it are deleted. On
                    // equal keys inserts come first, since OrderBy is stable and keeps the Concat
                    // order; groups keyed 0 are skipped.
                    if (toLeftOffset > 0)
                    {
                        int fromUpperOffset = 0;
                        var fromInsertRows = fromRangeNoExist2.GroupByOrgRowUpper();
                        var fromDeleteRows = fromRangeAdd2.GroupByOrgRow();

                        foreach (var group in fromInsertRows.Concat(fromDeleteRows).Where(a => a.Key != 0).OrderBy(a => a.Key))
                        {
                            if (fromInsertRows.Contains(group))
                            {
                                Range targetRange = getOrgRange(fromSheet, group.Key + fromUpperOffset + 1, 1, group.Value).EntireRow;
                                fromUpperOffset += targetRange.Rows.Count;
                                targetRange.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                            }
                            else if (fromDeleteRows.Contains(group))
                            {
                                Range targetRange = getOrgRange(fromSheet, group.Key + fromUpperOffset, 1, group.Value).EntireRow;
                                fromUpperOffset -= targetRange.Rows.Count;
                                targetRange.Delete(XlDeleteShiftDirection.xlShiftUp);
                            }
                            else
                            {
                                throw new ApplicationException();
                            }
                        }
                    }
                    // Likewise, when the target gained rows, the source's columns are aligned
                    // before its whole rows are pasted; here deletes come first on equal keys, and
                    // groups keyed 0 are again skipped.
                    if (toUpperOffset > 0)
                    {
                        int fromLeftOffset = 0;
                        // A column keeps the cells of every row, also of the rows inserted above; only
                        // the columns that the target itself inserts or deletes are left out.
                        var fromInsertColumns = color.ListNoExist[fromIndex].Where(a => !noExistColumns.Values.Any(b => b.Any(c => c.Column == a.Column))).ToList().GroupByOrgColumnLeft();
                        var fromDeleteColumns = color.ListAdd[fromIndex].Where(a => !addColumns.Values.Any(b => b.Any(c => c.Column == a.Column))).ToList().GroupByOrgColumn();

                        foreach (var group in fromDeleteColumns.Concat(fromInsertColumns).Where(a => a.Key != 0).OrderBy(a => a.Key))
                        {
                            if (fromInsertColumns.Contains(group))
                            {
                                Range targetRange = getOrgRange(fromSheet, 1, group.Key + fromLeftOffset + 1, group.Value.ToArray()).EntireColumn;
                                fromLeftOffset += targetRange.Columns.Count;
                                targetRange.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                            }
                            else if (fromDeleteColumns.Contains(group))
                            {
                                Range targetRange = getOrgRange(fromSheet, 1, group.Key + fromLeftOffset, group.Value).EntireColumn;
                                fromLeftOffset -= targetRange.Columns.Count;
                                targetRange.Delete(XlDeleteShiftDirection.xlShiftUp);
                            }
                            else
                            {
                                throw new ApplicationException();
                            }
                        }
                    }
                }

                //貼り付け

                foreach (KeyValuePair<Range, Range> copyRange in pasteRanges)
                {
                    // Copying only at this point means each source range is read from the source
                    // sheet after all the alignment above.
                    Range paste = copyRange.Key;
                    copyRange.Value.CopyPaste(paste);
                    changeRanges.Add(paste);
                }

                //選択範囲を拡張する
                if (changeRanges.Any())
                {
                    // All changed and pasted target ranges are joined with Union2 and selected, so
                    // the selection shows what the merge wrote.
                    changeRanges.First().Application.Union2(changeRanges.ToArray()).Select();
                }
            }

            //File.Delete内でファイルが編集中と認識され削除できないので回避する
            File.SetAttributes(fromModel.FileName, FileAttributes.Normal);
            // Outside the whole-sheet case, the source copy's workbook is still open read-only
            // here; MergeSheets closes it later as a non-target book.
            File.Delete(fromModel.FileName);
        }

        private Range getOrgRange(
            Microsoft.Office.Interop.Excel._Worksheet sheet,
            int row,
            int col,
            IEnumerable<ResultCell> items)
        {
            Range range = sheet.Cells[row, col] as Range;
            // The rectangle is as tall as the number of distinct rows and as wide as the number of
            // distinct columns among the items. Example: rows 4, 5 and 6 in column 2, starting at
            // cell (10, 1), give A10:A12.
            int rowSpan = items.Select(a => a.Row).Distinct().Count();
            int colSpan = items.Select(a => a.Column).Distinct().Count();
            Range rangeEnd = range.get_Offset(rowSpan - 1, colSpan - 1);
            return sheet.Range[range, rangeEnd];
        }

        /// <summary>
        /// シート取得
        /// </summary>
        /// <param name="fileModel">ファイル情報</param>
        /// <returns>シート</returns>
        private Microsoft.Office.Interop.Excel._Worksheet getSheet(ProjectFileModel fileModel, bool readOnly)
        {
            Microsoft.Office.Interop.Excel.Workbook book = getBook(fileModel, readOnly);
            Microsoft.Office.Interop.Excel._Worksheet sheet = fileModel.GetSheet(book);
            return sheet;
        }

        /// <summary>
        /// ブック取得
        /// </summary>
        /// <param name="fileModel">ファイル情報</param>
        /// <returns>ブック</returns>
        private Microsoft.Office.Interop.Excel.Workbook getBook(ProjectFileModel fileModel, bool readOnly)
        {
            if (fileModel == null)
            {
                return null;
            }
            // One hidden Excel instance is created on first use and reused by every call until
            // MergeSheets shows it or quits it. Turning alerts off avoids prompts, and ignoring
            // remote requests keeps files the user opens elsewhere out of this instance.
            if (excel == null)
            {
                excel = new Microsoft.Office.Interop.Excel.Application();
                excel.Visible = false;
                excel.DisplayAlerts = false;
                excel.IgnoreRemoteRequests = true;
            }
            // An open workbook is matched by its exact FullName string and reused, so the readOnly
            // flag applies only when the book is first opened.
            Microsoft.Office.Interop.Excel.Workbook book =
                excel.Workbooks.Cast<Microsoft.Office.Interop.Excel.Workbook>().Where(a => a.FullName == fileModel.FileName).FirstOrDefault();

            if (book == null)
            {
                book = excel.Workbooks.Open(fileModel.FileName, Type.Missing, readOnly);
            }
            return book;
        }

        /// <summary>
        /// ファイルがオープン中か
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>オープン中のときTrue</returns>
        private bool isBookOpened(string fileName)
        {
            // A null or empty name counts as not open.
            if (string.IsNullOrEmpty(fileName)) return false;
            try
            {
                // Opening for read-write with no sharing fails if any process holds the file.
                // Every exception counts as open, so a missing or inaccessible target also stops
                // the merge.
                using (new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return true;
            }
        }
    }
}
