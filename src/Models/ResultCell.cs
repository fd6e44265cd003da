/*
 * Wraps one cell of a diff result sheet and maps it back to the compared source files. Result rows
 * come in blocks of two, or three when the sheet is three-way. The cell's row fixes its file
 * index, and that index picks the file's result range, the entry in the origin-column list and the
 * no-exist list used when reading row or column colors. Origin positions are read from column 1 of
 * the row and from a comma-separated row just below the diff root. The Excel range and its
 * interior color are fetched lazily and cached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using ExcelDiffTool.Extentions;
using Excel=Microsoft.Office.Interop.Excel;

namespace ExcelDiffTool.Models
{
    public class ResultCell
    {
        public Excel.Application excel { get; set; }
        public Int32 Row { get; set; }
        public Int32 Column { get; set; }
        /// <summary>
        /// Filled by the Range-based constructor or on the first read of Range, so each later read
        /// skips the call to the sheet.
        /// </summary>
        private Excel.Range range;
        public Excel.Range Range
        {
            get 
            {
                if (range == null)
                    range = resultSheet.sheet.Cells[Row, Column];
                return range;
            }
        }
        /// <summary>
        /// Stays null until it is set or first read. The first read fetches the interior color
        /// once, so later color changes on the sheet are not seen unless Color is set again.
        /// </summary>
        private Color? color;
        public Color Color
        {
            get
            {
                if(color == null)
                    color = Range.GetInteriorColor();
                return color.Value;
            }
            set
            {
                color = value;
            }
        }

        public ResultSheet resultSheet { get; set; }

        /// <summary>
        /// Takes row and column relative to the result area, e.g. row 1 with FirstRow 5 gives sheet
        /// row 5, and keeps the given color, so no sheet read is needed for Color.
        /// </summary>
        public ResultCell(Int32 row, Int32 column, ResultSheet resultSheet, Color color) 
        {
            Row = row + resultSheet.FirstRow - 1;
            Column = column + resultSheet.FirstColumn - 1;
            this.resultSheet = resultSheet;
            this.excel = resultSheet.excel;
            this.color = color;
        }
        /// <summary>
        /// Takes absolute sheet coordinates, unlike the constructor that also takes a color.
        /// </summary>
        public ResultCell(Int32 row, Int32 column, ResultSheet resultSheet) 
        {
            Row = row;
            Column = column;
            this.resultSheet = resultSheet;
            this.excel = resultSheet.excel;
        }
        /// <summary>
        /// Keeps the passed range so Range returns it without another fetch.
        /// </summary>
        public ResultCell(Excel.Range cell, ResultSheet resultSheet) 
        {
            range = cell;
            Row = cell.Row;
            Column = cell.Column;
            this.resultSheet = resultSheet;
            this.excel = resultSheet.excel;
        }
        //同じ場所の行番号を求める
        public Int32 GetBlockRow()
        {
            // Two-way, FirstRow 3: rows 3 and 4 give ceil(1/2) = 1 and ceil(2/2) = 1, so block 1.
            // Rows 5 and 6 give block 2.
            int rows = resultSheet.ThreeWay ? 2 : 1;
            return (int)Math.Ceiling( (Row - resultSheet.FirstRow + 1) / (double)(rows + 1) );
        }
        //行全体をセルで取得
        public Excel.Range GetEntireRow()
        {
            return Range.Worksheet.Range[Range.Worksheet.Cells[Row,resultSheet.FirstColumn], Range.Worksheet.Cells[Row,resultSheet.LastColumn]];
        }
        //列全体をセルで取得
        public Excel.Range GetEntireColumn()
        {
            // The column is cut down to the rows of this cell's file within the result range.
            int fileIndex = GetFileIndex();
            return excel.Intersect2(
                Range.EntireColumn,
                resultSheet.GetResultRangeFile(fileIndex)                
                );
        }
        //行毎にずらす
        public ResultCell GetFileRange(int fileIndex)
        {
            int thisIndex = GetFileIndex();
            // Two-way example: Row 6 has index 1, so asking for file 0 gives offset -1 and the
            // cell at row 5 in the same column.
            int offset = fileIndex - thisIndex;
            return new ResultCell(resultSheet.sheet.Cells[Row + offset, Column], resultSheet);
        }
        public void Activate()
        {
            Range.Activate();
        }
        //結果の範囲から、一つ上の資料を求める
        public Excel.Range GetOrgRange(Excel._Worksheet sheet)
        {
            // Both getters return -1 when they find no number, and the next line replaces -1 with
            // 1.
            int row = GetOrgRow();
            int column = GetOrgColumn();
            return sheet.Cells[row >0 ? row : 1, column > 0 ? column : 1] as Excel.Range;//row,columnの存在チェック「#REF!」などが入っていて-1の場合'1'で初期化
        }
        public Int32 GetOrgRow()
        {
            // Column 1 of a result row holds the origin row number. An empty cell or text that is
            // not an integer gives -1.
            Object target = resultSheet.sheet.Cells[Row, 1].Value2;
            if (target == null) return -1;
            Int32 n;
            return Int32.TryParse(target.ToString(), out n) ? n : -1;
        }
        //ForThreeWayのときは、親行を求める
        public Int32 GetOrgColumn()
        {
            Excel.Range diffRoot = resultSheet.sheet.GetDiffRoot(resultSheet.ThreeWay);

            // The row under the diff root holds, per column, the origin columns of each file as a
            // comma list. For "3,5", index 1 gives 5.
            Object target = resultSheet.sheet.Cells[diffRoot.Offset[1,0].Row, Column].Value2;

            if (target == null) return -1;
            int fileIndex = GetFileIndex();
            string[] columns = target.ToString().Split(',');
            int column;
            return Int32.TryParse(columns[fileIndex], out column) ? column : -1;
        }
        //ファイルのインデックスを返す
        public int GetFileIndex()
        {
            // Uses the absolute row, not FirstRow. Two-way: row 5 gives 6 % 2 = 0, row 6 gives 1.
            // Three-way: row 5 gives 0, row 6 gives 1, row 7 gives 2.
            return (Row + 1) % (resultSheet.ThreeWay ? 3 : 2);
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", Row, Column);
        }
        //同じ結果シートの同じセルなら等しい
        public override bool Equals(object obj)
        {
            var cell = obj as ResultCell;
            return cell != null && cell.resultSheet == resultSheet && cell.Row == Row && cell.Column == Column;
        }
        public override int GetHashCode()
        {
            // Equal cells share Row and Column, so they always hash alike, as Equals needs.
            return Row * 16384 + Column;
        }

        //ブロック単位でのCellを取得
        private ResultCell offsetBlock(int offsetRow, int offsetColumn)
        {
            // Moves by whole blocks, so the new cell keeps the same file index. For example, -1 in
            // a three-way sheet moves up 3 rows.
            int row = offsetRow * (resultSheet.ThreeWay ? 3 : 2);
            return new ResultCell(resultSheet.sheet.Cells[Row + row, Column + offsetColumn], resultSheet);
        }
        //上のRowを取得
        public int GetOrgRowUpper()
        {
            //カレント参照
            int offsetRow = -1;
            while (true)
            {
                ResultCell next = offsetBlock(offsetRow,0);
                // Steps one block up at a time until a block gives a positive origin row. Returns
                // 0 once the step leaves the result range.
                if(next == null || excel.Intersect( resultSheet.resultRange, next.Range) == null) return 0;
                int ret = next.GetOrgRow();
                if(ret > 0) return ret;
                offsetRow--;
            }
        }
        //左のカラムを取得
        public int GetOrgColumnLeft()
        {
            int offsetColumn = -1;
            while (true)
            {
                // Same search as GetOrgRowUpper, but it steps one column left at a time and reads
                // origin columns.
                ResultCell next = offsetBlock(0,offsetColumn);
                if(next == null || excel.Intersect( resultSheet.resultRange, next.Range) == null) return 0;
                int ret = next.GetOrgColumn();
                if(ret > 0) return ret;
                offsetColumn--;
            }
        }

        public int GetCopyFileIndex()
        {
            return resultSheet.resultColor.GetCopyFileIndex(Range);
        }
        public List<ResultCell> GetListCell()
        {
            return resultSheet.resultColor.GetListCell(Range);
        }

        public bool IsColor(Color color)
        {
            return Range.IsColor(color);
        }

        public Color GetColorRow()
        {
            Excel.Range entireRow = GetEntireRow();
            // When this cell is not itself marked as missing, this file's missing cells on the row
            // are taken out before the color is read, so they do not decide the row color.
            if (false == IsColor(resultSheet.resultColor.ColorNoExist))
            {
                int fileIndex = GetFileIndex();
                var list = resultSheet.resultColor.ListNoExist[fileIndex].Where(a => a.Row == Row);
                if (list.Any())
                {
                    var target = excel.Union2(list.Select(a => a.Range).ToArray());
                    return entireRow.Except2(target).GetInteriorColor();
                }
            }
            return entireRow.GetInteriorColor();
        }
        public Color GetColorColumn()
        {
            Excel.Range entireColumn = GetEntireColumn();
            if (false == IsColor(resultSheet.resultColor.ColorNoExist))
            {
                int fileIndex = GetFileIndex();
                // Same exclusion as GetColorRow, applied to missing cells in this column.
                var list = resultSheet.resultColor.ListNoExist[fileIndex].Where(a => a.Column == Column);
                if (list.Any())
                {
                    var target = excel.Union2(list.Select(a => a.Range).ToArray());
                    return entireColumn.Except2(target).GetInteriorColor();
                }
            }
            return entireColumn.GetInteriorColor();
        }
        public bool IsColorRow(Color color)
        {
            // Compared by ARGB value, so named and plain colors with the same value match.
            return GetColorRow().ToArgb() == color.ToArgb();
        }
        public bool IsColorColumn(Color color)
        {
            return GetColorColumn().ToArgb() == color.ToArgb();
        }
        /// <summary>
        /// White cells are treated as not pastable, and any other interior color is pastable.
        /// </summary>
        public bool IsPastable()
        {
            //貼りつけ可能な色か確認
            if (Range.IsColor(Color.White))
                return false;
            return true;
        }

        public ResultCell Offset(int row, int column)
        {
            // Goes through the Range constructor, so the result holds absolute sheet coordinates.
            return new ResultCell(Range.Offset[row,column],resultSheet);
        }
    }
}
