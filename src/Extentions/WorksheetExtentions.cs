/*
 * Extension methods for Excel interop worksheets that recognise ExcelDiff result sheets by fixed
 * text in fixed cells, read their culture, locate the start of the diff area, and delete or
 * activate sheets. IsResult and GetCulture both read A1 and match it against the English or
 * Japanese title constants, while IsThreeWay reads A15 for the comparison-result heading. The
 * threeWay flag passed to GetDiffRoot picks the layout, and GetFirstCell offsets from that root. A
 * separate iterator walks a two-dimensional array and yields each element with its indices.
 */
using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace ExcelDiffTool.Extentions
{
    //*****************************************************************************
    // Excelワークシートの拡張メソッド
    //*****************************************************************************
    static class WorksheetExtentions
    {
        /// <summary>
        /// The English and Japanese titles expected in A1 of a result sheet; GetCulture maps the
        /// _en title to "en" and the _ja title to "ja-JP".
        /// </summary>
        private const string resultExcelDiffInfo_en = "ExcelDiff Information";              //結果タブ（Excel比較結果タブ）
        private const string resultExcelDiffInfo_ja = "ExcelDiff比較情報";                  //結果タブ

        /// <summary>
        /// Headings expected in A15 of a three-way result, which is also the cell GetDiffRoot
        /// returns as the three-way root.
        /// </summary>
        private const string resultExcelDiffInfoResult_en = "ExcelDiff Comparison Result";      //結果タブ（ExcelDiff比較結果）
        private const string resultExcelDiffInfoResult_ja = "ExcelDiff比較結果";                //結果タブ


        //*****************************************************************************
        // Excelワークシート削除メソッド（シートが操作中等で削除に失敗した場合はリトライする。）
        //*****************************************************************************
        public static void DeleteRetry(this Excel._Worksheet sheet)
        {
            // Counts failed deletes with no wait between attempts; the eleventh failure makes
            // retryCount 11, which exceeds 10 and rethrows, so at most eleven Delete calls are
            // made.
            int retryCount = 0;
            while (true)
            {
                try
                {
                    sheet.Delete();
                    break;
                }
                catch (Exception ex) 
                {
                    retryCount++;
                    if (retryCount > 10) throw ex;
                }
            }
        }

        //*****************************************************************************
        // ExcelDiffの比較結果ワークシートかに関する情報を取得する
        //*****************************************************************************
        public static bool IsResult(this Excel._Worksheet sheet)
        {
            if(sheet == null)
            {
                return false;
            }

            //結果タブの特定セルの値を取得する
            string value = sheet.Range["A1"].Value as string;

            if (value == resultExcelDiffInfo_en || value == resultExcelDiffInfo_ja)            //ワークシートタイトル（ExcelDiff Information or ExcelDiff比較情報）
            {
                return true;
            }
            return false;

        }
        //*****************************************************************************
        // ExcelDiffの3WayのExcel比較結果ワークシートかに関する情報を取得する
        //*****************************************************************************
        public static bool IsThreeWay(this Excel._Worksheet sheet)
        {
            if (sheet == null)
            {
                return false;
            }

            //3WayのExcel比較の結果タブの特定セルの値を取得する
            dynamic value = sheet.Range["A15"].Value;

            //結果タブの特定セルのデータが文字列かチェック
            if (value is string)
            {
                // Reached only when the dynamic value is a string, because comparing a numeric
                // cell value such as a double with a string through dynamic binding would throw at
                // runtime.
                if(value == resultExcelDiffInfoResult_en || value == resultExcelDiffInfoResult_ja)
                {
                    return true;
            
                }
            }

            return false;

        }

        //*****************************************************************************
        // ExcelDiffの比較結果ワークシートからカルチャ情報を取得する
        //*****************************************************************************
        public static CultureInfo GetCulture(this Excel._Worksheet sheet)
        {
            //結果タブの特定セルの値を取得する
            string value = sheet.Range["A1"].Value as string;

            if (value == resultExcelDiffInfo_en)          //ワークシートタイトル（ExcelDiff Information）
            {
                //カルチャ
                return CultureInfo.CreateSpecificCulture("en");
            }

            if (value == resultExcelDiffInfo_ja)         //ワークシートタイトル（ExcelDiff比較情報）
            {
                //カルチャ
                return CultureInfo.CreateSpecificCulture("ja-JP");
            }
            // Null means A1 holds neither title, so callers must check IsResult first or handle a
            // missing culture.
            return null;

        }

        //*****************************************************************************
        // 結果ワークシートに更新があるかどうかを判別する
        //*****************************************************************************
        public static bool IsChanged(this Excel._Worksheet sheet)
        {
            // (2,3) のセルが白色かどうかをチェックする。
            // 白であれば更新なしと判別する。
            return !(sheet.Cells[2, 3] as Excel.Range).IsColor(System.Drawing.Color.White);
        }

        //*****************************************************************************
        // 行タイトルスタートセルを取得する
        //*****************************************************************************
        public static Excel.Range GetDiffRoot(this Excel._Worksheet sheet, bool threeWay)
        {
            //スタートセルをセットする。3WayのExcel比較結果の時は(15, 1)、それ以外は(11, 1)のセル。
            if (threeWay)
            {
                // Three-way root is A15; GetFirstCell then applies Offset[2, 1], which moves two
                // rows down and one column right to B17.
                return sheet.Cells[15, 1];
            }
            else
            {
                // Two-way root is A11, so GetFirstCell yields B13.
                return sheet.Cells[11, 1];
            }
        }

        //*****************************************************************************
        // 比較結果のスタートセルを取得する
        //*****************************************************************************
        public static Excel.Range GetFirstCell(this Excel._Worksheet sheet, bool threeWay)
        {
            // 行タイトルのスタートセルを取得して２行下、１列右へずらす。
            return GetDiffRoot(sheet, threeWay).Offset[2, 1];
        }


        //*****************************************************************************
        // ２次元配列を拡張して、indexを使える機能を実装
        //*****************************************************************************
        public static IEnumerable<IndexedItem2<T>> WithIndex<T>(this T[,] self)
        {
            // Because the method is an iterator, this check runs on the first MoveNext, not when
            // WithIndex is called.
            if (self == null)
                throw new ArgumentNullException("self");

            // Walks row-major between each dimension's actual bounds, so 1-based arrays such as a
            // Range's Value work; a 2×2 1-based array yields (1,1), (1,2), (2,1), (2,2).
            for (int x = self.GetLowerBound(0); x <= self.GetUpperBound(0); x++)
            {
                for (int y = self.GetLowerBound(1); y <= self.GetUpperBound(1); y++)
                {
                    yield return new IndexedItem2<T>(self[x, y], x, y);
                }
            }
        }

        //*****************************************************************************
        // index付き２次元配列の要素
        //*****************************************************************************
        public struct IndexedItem2<T>
        {
            public T Element { get; }
            public int X { get; }
            public int Y { get; }

            /// <summary>
            /// Internal, so only this assembly builds items; X holds the first-dimension index and
            /// Y the second.
            /// </summary>
            internal IndexedItem2(T element, int x, int y)
            {
                Element = element;
                X = x;
                Y = y;
            }
        }

        //*****************************************************************************
        // シートを選択・アクティブにする
        //*****************************************************************************
        public static void Select2(this Excel._Worksheet ws)
        {
            // The owning workbook is activated before the sheet is selected; Type.Missing leaves
            // Select's optional Replace argument at its default.
            var book = ws.Parent as Excel.Workbook;
            book.Activate();
            ws.Select(System.Type.Missing);
        }

    }
}
