/*
 * Extension methods over lists of diff result cells. They test whether a row or column is fully
 * covered, extract one row or column in order, join cell ranges into one Excel Range, and split
 * cells into runs keyed by a position in the original sheet for copying. Each method reads
 * sheet-level values (bounds, ThreeWay, resultColor) from the first element, so a list is expected
 * to hold cells of a single result sheet.
 */
using ExcelDiffTool.Models;
using System.Collections.Generic;
using System.Linq;

namespace ExcelDiffTool.Extentions
{
    /// <summary>
    /// 一括対象セルのリスト拡張メソッド。
    /// </summary>
    static class ListCellData
    {
		/// <summary>
		/// 対象行が一括対象か調べます。
		/// </summary>
		/// <param name="target">対象リスト。</param>
		/// <param name="row">対象行。</param>
		/// <returns>対象行が一括対象の場合はtrue。</returns>
		public static bool IsEntireRow( this List<ResultCell> target, int row )
        {
            // An empty list is never a full row; otherwise the row needs one cell per column in
            // the sheet's span, e.g. columns 2 to 6 need 5 cells.
            if( target.Any() ) {
                var sheet = target.First().resultSheet;
                var count = sheet.LastColumn - sheet.FirstColumn + 1;
                return (target.Count( a => a.Row == row) == count );
            }
            return false;
        }
        /// <summary>
		/// 対象列が一括対象か調べます。
		/// </summary>
		/// <param name="target">対象リスト。</param>
		/// <param name="column">対象列。</param>
		/// <returns>対象列が一括対象の場合はtrue。</returns>
		public static bool IsEntireColumn( this List<ResultCell> target, int column )
        {
            if( target.Any() ) {
                var sheet = target.First().resultSheet;
                // Result rows are stacked 2 per compared line, or 3 in three-way mode, so rows 1
                // to 12 in two-way mode need 12/2 = 6 cells in the column.
                var count = (sheet.LastRow - sheet.FirstRow + 1)/ (sheet.ThreeWay ? 3 : 2 );
                return (target.Count( a => a.Column == column ) == count );
            }
            return false;
        }

        /// <summary>
        /// 一括対象列の、リスト抽出を行います。
        /// </summary>
        /// <param name="target">対象リスト。</param>
        /// <param name="column">対象列。</param>
        public static List<ResultCell> GetEntireColumn( this List<ResultCell> target, int column )
        {
			return target.Where((a) => a.Column == column).OrderBy((a) => a.Row).ToList();
        }

        /// <summary>
        /// 一括対象行の、リスト抽出を行います。
        /// </summary>
        /// <param name="target">対象リスト。</param>
        /// <param name="row">対象行。</param>
        public static List<ResultCell> GetEntireRow( this List<ResultCell> target, int row )
        {
            return target.Where( (a) => a.Row == row ).OrderBy( (a) => a.Column ).ToList();
        }

        /// <summary>
        /// Range(1or2つ)を取得します。
        /// </summary>
        /// <param name="target">対象リスト。</param>
        public static Microsoft.Office.Interop.Excel.Range GetRange( this List<ResultCell> target)
        {
            // First throws on an empty list; the union of every cell's Range is built through the
            // first cell's excel member.
            return target.First().excel.Union2( target.Select((a)=>a.Range).ToArray());
        }

        /// <summary>
        /// コピー対象エリアグループ化。
        /// コピー位置は行上辺
        /// </summary>
        /// <param name="target">対象エリア</param>
        public static Dictionary<int, List<ResultCell>> GroupByOrgRowUpper( this List<ResultCell> target)
        {
            var result = new Dictionary<int, List<ResultCell>>();
            if( target.Any())
            {
                // Runs shorter than minCount, taken from the color settings for the first cell's
                // file index, are dropped below.
                var minCount = target.First().resultSheet.resultColor.GetRowCellCount( target.First().GetFileIndex() );
                // Rows with only one cell are skipped; the rest are regrouped by the upper
                // original row of their first cell, with their cells flattened in order.
                var groups = target.GroupBy( a => a.Row ).Where( a => a.Count() > 1 ).GroupBy( a => a.First().GetOrgRowUpper() ).Select( a => new { Key = a.Key, Items = a.SelectMany( b => b ) } );
                foreach( var group in groups ) {
                    // Column minus position stays constant over consecutive columns, so columns
                    // 3,4,5,8,9 at indices 0 to 4 give keys 3,3,3,5,5 and split into two runs.
                    var runs = group.Items.Select( ( v, i ) => new { v, i } ).GroupBy( e => e.v.Column - e.i, e => e.v ).Where( a => a.Count() >= minCount );
                    foreach( var run in runs ) {
                        // Several runs under the same key are appended into a single list.
                        if( result.ContainsKey( group.Key ) ) {
                            result[group.Key] = result[group.Key].Concat( run ).ToList();
                        } else {
                            result.Add( group.Key, run.ToList() );
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// コピー対象エリアグループ化。
        /// コピー位置は行下辺
        /// </summary>
        /// <param name="target">対象エリア</param>
        public static Dictionary<int, List<ResultCell>> GroupByOrgRow( this List<ResultCell> target )
        {
            var result = new Dictionary<int, List<ResultCell>>();
            if( target.Any() ) {
                // Only rows whose first cell has a row-level color are kept, grouped by that
                // cell's original row.
                var groups = target.GroupBy( a => a.Row ).Where( a=>a.First().IsColorRow(a.First().Color) ).GroupBy( a => a.First().GetOrgRow() ).Select( a => new { Key = a.Key, Items = a.SelectMany( b => b ) } );
                foreach( var group in groups ) {
                    // Same consecutive-column split as above but with no minimum length, so a
                    // single cell forms its own run.
                    var runs = group.Items.Select((v,i) => new { v, i }).GroupBy( e => e.v.Column - e.i, e => e.v );
                    foreach( var run in runs ) {
                        if( result.ContainsKey( group.Key ) ) {
                            result[group.Key] = result[group.Key].Concat( run ).ToList();
                        } else {
                            result.Add( group.Key, run.ToList() );
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// コピー対象エリアグループ化。
        /// コピー位置は列左辺
        /// </summary>
        /// <param name="target">対象エリア</param>
        public static Dictionary<int, List<ResultCell>> GroupByOrgColumnLeft( this List<ResultCell> target )
        {
            var result = new Dictionary<int, List<ResultCell>>();
            if( target.Any() ) {
                // Entries of one column are expected rowOffset rows apart, matching the 2- or
                // 3-row stacking used by IsEntireColumn.
                int rowOffset = target.First().resultSheet.ThreeWay ? 3 : 2;
                var groups = target.GroupBy( a => a.Column ).Where( a => a.First().IsColorColumn( a.First().Color ) ).GroupBy( a => a.First().GetOrgColumnLeft() ).Select( a => new { Key = a.Key, Items = a.SelectMany( b => b ) } );
                foreach( var group in groups ) {
                    // Row minus index times rowOffset stays constant over an evenly spaced run:
                    // two-way rows 1,3,5,9 give keys 1,1,1,3, splitting before row 9.
                    var runs = group.Items.Select( ( v, i ) => new { v, i } ).GroupBy( e => e.v.Row - e.i * rowOffset, e => e.v );
                    foreach( var run in runs ) {
                        if( result.ContainsKey( group.Key ) ) {
                            result[group.Key] = result[group.Key].Concat( run ).ToList();
                        } else {
                            result.Add( group.Key, run.ToList() );
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// コピー対象エリアグループ化。
        /// コピー位置は列右辺
        /// </summary>
        /// <param name="target">対象エリア</param>
        public static Dictionary<int, List<ResultCell>> GroupByOrgColumn( this List<ResultCell> target )
        {
            var result = new Dictionary<int, List<ResultCell>>();
            if( target.Any() ) {
                int rowOffset = target.First().resultSheet.ThreeWay ? 3 : 2;
                var minCount = target.First().resultSheet.resultColor.GetColumnCellCount( target.First().GetFileIndex() );
                // Columns holding a single cell are skipped, and runs shorter than minCount from
                // the column settings are dropped.
                var groups = target.GroupBy( a => a.Column ).Where( a => a.Count() > 1 ).GroupBy( a => a.First().GetOrgColumn() ).Select( a => new { Key = a.Key, Items = a.SelectMany( b => b ) } );
                foreach( var group in groups ) {
                    var runs = group.Items.Select( ( v, i ) => new { v, i } ).GroupBy( e => e.v.Row - e.i * rowOffset, e => e.v ).Where( a => a.Count()>=minCount );
                    foreach( var run in runs ) {
                        if( result.ContainsKey( group.Key ) ) {
                            result[group.Key] = result[group.Key].Concat( run ).ToList();
                        } else {
                            result.Add( group.Key, run.ToList() );
                        }
                    }
                }
            }
            return result;
        }
    }
}
