// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel): ranges, one or more areas of a sheet that move with their cells.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
	internal class Clip
	{
		public Area Src;
		public List<Tuple<int, int, Cell>> Cells;
	}

	public class Range : IEnumerable
	{
		internal readonly Worksheet S;
		internal readonly List<Area> A;
		readonly int mode; // 0 cells, 1 rows, 2 columns: what Count, the indexer and enumeration walk

		internal Range(Worksheet s, IEnumerable<Area> a, int mode = 0)
		{
			S = s;
			A = a.ToList();
			this.mode = mode;
			s.Track(this);
		}

		Area F => A[0];
		public Application Application => S.Application;
		public Worksheet Worksheet => S;
		public int Row => F.R1;
		public int Column => F.C1;
		public int Count => mode == 1 ? F.Rows : mode == 2 ? F.Cols : (int)A.Sum(a => a.Size);
		public Areas Areas => new Areas(this);
		public Range Cells => new Range(S, A);
		public Range Rows => new Range(S, new[] { F }, 1);
		public Range Columns => new Range(S, new[] { F }, 2);
		public Range EntireRow => new Range(S, A.Select(a => new Area(a.R1, 1, a.R2, Xl.MaxC)));
		public Range EntireColumn => new Range(S, A.Select(a => new Area(1, a.C1, Xl.MaxR, a.C2)));
		public Range _Default => this;
		public RangeOffset Offset => new RangeOffset(this);
		public Range get_Offset(object RowOffset = null, object ColumnOffset = null) => Off(Convert.ToInt32(Xl.Arg(RowOffset) ?? 0), Convert.ToInt32(Xl.Arg(ColumnOffset) ?? 0));
		internal Range Off(int r, int c) => new Range(S, A.Select(a => new Area(a.R1 + r, a.C1 + c, a.R2 + r, a.C2 + c)), mode);

		/// <summary>[row, column] relative to the top left; [n] is the n-th cell (row by row), or the n-th row/column of Rows/Columns.</summary>
		public dynamic this[int RowIndex, int ColumnIndex = 0]
		{
			get
			{
				var f = F;
				if (ColumnIndex == 0 && mode == 1) return new Range(S, new[] { new Area(f.R1 + RowIndex - 1, f.C1, f.R1 + RowIndex - 1, f.C2) });
				if (ColumnIndex == 0 && mode == 2) return new Range(S, new[] { new Area(f.R1, f.C1 + RowIndex - 1, f.R2, f.C1 + RowIndex - 1) });
				if (ColumnIndex == 0)
				{
					ColumnIndex = (RowIndex - 1) % f.Cols + 1;
					RowIndex = (RowIndex - 1) / f.Cols + 1;
				}
				return S.At(f.R1 + RowIndex - 1, f.C1 + ColumnIndex - 1);
			}
		}

		/// <summary>Cells row by row, area by area; for Rows/Columns, each row/column.</summary>
		public IEnumerator GetEnumerator()
		{
			if (mode != 0)
				for (int i = 1; i <= Count; i++) yield return this[i];
			else
				foreach (var a in A.ToList())
					for (int r = a.R1; r <= a.R2; r++)
						for (int c = a.C1; c <= a.C2; c++) yield return S.At(r, c);
		}

		/// <summary>One cell: its value (string, double, bool, DateTime or null); several: object[,] from 1 over the first area.</summary>
		public dynamic Value { get => Get(false); set => Set(value); }
		public dynamic Value2 { get => Get(true); set => Set(value); }

		public dynamic get_Value(object RangeValueDataType = null) =>
			Xl.Arg(RangeValueDataType) is XlRangeValueDataType t && t == XlRangeValueDataType.xlRangeValueXMLSpreadsheet ? Xml() : Get(false);

		object Get(bool v2)
		{
			var f = F;
			Func<int, int, object> v = (r, c) => { var x = S.Get(r, c)?.V; return v2 && x is DateTime d ? d.ToOADate() : x; };
			if (f.Size == 1) return v(f.R1, f.C1);
			var res = (object[,])Array.CreateInstance(typeof(object), new[] { f.Rows, f.Cols }, new[] { 1, 1 });
			for (int i = 1; i <= f.Rows; i++)
				for (int j = 1; j <= f.Cols; j++) res[i, j] = v(f.R1 + i - 1, f.C1 + j - 1);
			return res;
		}

		/// <summary>A scalar goes to every cell, a 2-D array from its top left; raises SheetChange.</summary>
		void Set(object v)
		{
			var arr = v as Array;
			foreach (var a in A)
				for (int r = a.R1; r <= a.R2; r++)
					for (int c = a.C1; c <= a.C2; c++)
					{
						object x = v;
						if (arr != null)
						{
							int i = r - a.R1 + arr.GetLowerBound(0), j = c - a.C1 + arr.GetLowerBound(1);
							x = i <= arr.GetUpperBound(0) && j <= arr.GetUpperBound(1) ? arr.GetValue(i, j) : null;
						}
						var n = Xl.Norm(x);
						S.Put(r, c, k => k.V = n);
					}
			S.Changed(this);
		}

		public Interior Interior => new Interior(this);
		public Font Font => new Font(this);

		/// <summary>Excel's BGR number as double (no fill 16777215, automatic font 0); DBNull when the cells differ.</summary>
		internal object ReadColor(bool font)
		{
			int dflt = font ? 0 : 16777215;
			var seen = new HashSet<int>();
			long rest = 0;
			foreach (var a in A)
			{
				var l = S.In(a);
				rest += a.Size - l.Count;
				foreach (var t in l)
				{
					seen.Add((font ? t.Item3.Font : t.Item3.Fill) ?? dflt);
					if (seen.Count > 1) return DBNull.Value;
				}
			}
			if (rest > 0) seen.Add(dflt);
			return seen.Count == 1 ? (object)(double)seen.First() : DBNull.Value;
		}

		internal void WriteColor(bool font, int? v)
		{
			Action<Cell> f = k => { if (font) k.Font = v; else k.Fill = v; };
			foreach (var a in A)
				if (v == null)
					foreach (var t in S.In(a)) S.Put(t.Item1, t.Item2, f);
				else
					for (int r = a.R1; r <= a.R2; r++)
						for (int c = a.C1; c <= a.C2; c++) S.Put(r, c, f);
		}

		bool ColsMode => mode == 2 || F.R1 == 1 && F.R2 == Xl.MaxR && !(F.C1 == 1 && F.C2 == Xl.MaxC);

		/// <summary>Hides the range's rows (its columns for whole columns or Columns); reads null when mixed.</summary>
		public dynamic Hidden
		{
			get
			{
				var cols = ColsMode;
				var set = cols ? S.HidC : S.HidR;
				var v = A.SelectMany(a => cols ? Enumerable.Range(a.C1, a.Cols) : Enumerable.Range(a.R1, a.Rows)).Select(set.Contains).Distinct().ToList();
				return v.Count == 1 ? (object)v[0] : null;
			}
			set
			{
				bool h = value, cols = ColsMode;
				var set = cols ? S.HidC : S.HidR;
				foreach (var a in A)
					for (int i = cols ? a.C1 : a.R1; i <= (cols ? a.C2 : a.R2); i++)
						if (h) set.Add(i); else set.Remove(i);
			}
		}

		/// <summary>The block around the top-left cell bounded by empty rows and columns.</summary>
		public Range CurrentRegion
		{
			get
			{
				int r1 = Row, c1 = Column, r2 = r1, c2 = c1;
				for (bool more = true; more;)
				{
					more = false;
					while (r1 > 1 && S.AnyValue(r1 - 1, c1 - 1, r1 - 1, c2 + 1)) { r1--; more = true; }
					while (r2 < Xl.MaxR && S.AnyValue(r2 + 1, c1 - 1, r2 + 1, c2 + 1)) { r2++; more = true; }
					while (c1 > 1 && S.AnyValue(r1 - 1, c1 - 1, r2 + 1, c1 - 1)) { c1--; more = true; }
					while (c2 < Xl.MaxC && S.AnyValue(r1 - 1, c2 + 1, r2 + 1, c2 + 1)) { c2++; more = true; }
				}
				return new Range(S, new[] { new Area(r1, c1, r2, c2) });
			}
		}

		/// <summary>xlCellTypeLastCell: the last used row and column of the sheet.</summary>
		public Range SpecialCells(XlCellType Type, object Value = null)
		{
			int r = 1, c = 1;
			foreach (var k in S.Cells_.Keys)
			{
				r = Math.Max(r, (int)(k >> 16));
				c = Math.Max(c, (int)(k & 0xFFFF));
			}
			return S.At(r, c);
		}

		/// <summary>"$A$1:$C$4", "$6:$7", "$C:$D"; areas separated by commas.</summary>
		public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, object ReferenceStyle = null, object External = null, object RelativeTo = null) => string.Join(",", A);

		/// <summary>Inserts whole rows (whole columns for a whole-column range) where the first area is; cells below/right move down/right.</summary>
		public dynamic Insert(object Shift = null, object CopyOrigin = null) => InsDel(true);
		public dynamic Delete(object Shift = null) => InsDel(false);

		object InsDel(bool ins)
		{
			var f = F;
			bool cols = f.R1 == 1 && f.R2 == Xl.MaxR && !(f.C1 == 1 && f.C2 == Xl.MaxC);
			int at = cols ? f.C1 : f.R1, n = cols ? f.Cols : f.Rows;
			S.Shift(cols, at, ins ? n : -n);
			S.Changed(new Range(S, new[] { cols ? new Area(1, at, Xl.MaxR, at + n - 1) : new Area(at, 1, at + n - 1, Xl.MaxC) }));
			return true;
		}

		internal void Move(bool cols, int at, int n)
		{
			int max = cols ? Xl.MaxC : Xl.MaxR, end = at - n - 1;
			for (int i = 0; i < A.Count; i++)
			{
				var a = A[i];
				int lo = cols ? a.C1 : a.R1, hi = cols ? a.C2 : a.R2;
				if (lo == 1 && hi == max) continue;
				if (n > 0)
				{
					if (lo >= at) lo += n;
					if (hi >= at) hi += n;
				}
				else
				{
					lo = lo > end ? lo + n : lo >= at ? at : lo;
					hi = hi > end ? hi + n : hi >= at ? at - 1 : hi;
					if (hi < lo) hi = lo;
				}
				lo = Math.Min(lo, max);
				hi = Math.Min(hi, max);
				A[i] = cols ? new Area(a.R1, lo, a.R2, hi) : new Area(lo, a.C1, hi, a.C2);
			}
		}

		/// <summary>To Destination, or else to the Application's clipboard (values, fills, font colours of the first area).</summary>
		public dynamic Copy(object Destination = null)
		{
			var f = F;
			var k = new Clip { Src = f, Cells = S.In(f).Select(t => Tuple.Create(t.Item1 - f.R1, t.Item2 - f.C1, t.Item3.Clone())).ToList() };
			if (Xl.Arg(Destination) is Range d) d.S.PasteClip(k, d.Row, d.Column); else Application.Clipboard = k;
			return true;
		}

		/// <summary>Like Excel, fails unless the sheet is the active sheet; raises SheetSelectionChange.</summary>
		public dynamic Select()
		{
			MustBeActive();
			S.SetSel(this, S.At(Row, Column), true);
			return true;
		}

		/// <summary>Inside the selection only the active cell moves; elsewhere the range is selected.</summary>
		public dynamic Activate()
		{
			MustBeActive();
			if (S.Sel.A.Any(a => a.Has(Row, Column)) && F.Size == 1)
				S.SetSel(S.Sel, S.At(Row, Column), false);
			else
				S.SetSel(this, S.At(Row, Column), true);
			return true;
		}

		void MustBeActive()
		{
			if (Application.ActiveWorkbook?.Act != S) throw new InvalidOperationException("Select method of Range class failed");
		}

		public dynamic ClearContents()
		{
			foreach (var a in A)
				foreach (var t in S.In(a)) S.Put(t.Item1, t.Item2, k => k.V = null);
			S.Changed(this);
			return true;
		}

		/// <summary>This stand-in keeps no comments, so there is nothing to clear.</summary>
		public dynamic ClearComments() => true;

		/// <summary>Excel's XML Spreadsheet 2003 text of the first area: Row/Cell ss:Index relative to it, one style per fill/font colour.</summary>
		string Xml()
		{
			var f = F;
			var styles = new Dictionary<Tuple<int?, int?>, string>();
			var rows = new StringBuilder();
			int lastR = 0;
			for (int r = f.R1; r <= f.R2; r++)
			{
				var cells = new StringBuilder();
				int lastC = 0;
				for (int c = f.C1; c <= f.C2; c++)
				{
					var x = S.Get(r, c);
					if (x == null) continue;
					cells.Append("<Cell");
					if (c - f.C1 != lastC) cells.Append($" ss:Index=\"{c - f.C1 + 1}\"");
					lastC = c - f.C1 + 1;
					if (x.Fill != null || x.Font != null)
					{
						var key = Tuple.Create(x.Fill, x.Font);
						if (!styles.TryGetValue(key, out var id)) styles[key] = id = "s" + (62 + styles.Count);
						cells.Append($" ss:StyleID=\"{id}\"");
					}
					cells.Append(">");
					var v = x.V;
					if (v != null)
					{
						var type = v is double ? "Number" : v is bool ? "Boolean" : v is DateTime ? "DateTime" : "String";
						var text = v is double d ? d.ToString("R", CultureInfo.InvariantCulture) : v is bool b ? (b ? "1" : "0")
							: v is DateTime t ? t.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) : v.ToString();
						cells.Append($"<Data ss:Type=\"{type}\">{SecurityElement.Escape(text)}</Data>");
					}
					cells.Append("</Cell>");
				}
				if (cells.Length == 0) continue;
				rows.Append("<Row");
				if (r - f.R1 != lastR) rows.Append($" ss:Index=\"{r - f.R1 + 1}\"");
				lastR = r - f.R1 + 1;
				rows.Append(">").Append(cells).Append("</Row>\n");
			}
			var sb = new StringBuilder("<?xml version=\"1.0\"?>\n<?mso-application progid=\"Excel.Sheet\"?>\n");
			sb.Append("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:html=\"http://www.w3.org/TR/REC-html40\">\n");
			sb.Append("<Styles>\n<Style ss:ID=\"Default\" ss:Name=\"Normal\"/>\n");
			foreach (var s in styles)
			{
				sb.Append($"<Style ss:ID=\"{s.Value}\">");
				if (s.Key.Item1 != null) sb.Append($"<Interior ss:Color=\"{Html(s.Key.Item1.Value)}\" ss:Pattern=\"Solid\"/>");
				if (s.Key.Item2 != null) sb.Append($"<Font ss:Color=\"{Html(s.Key.Item2.Value)}\"/>");
				sb.Append("</Style>\n");
			}
			sb.Append($"</Styles>\n<Worksheet ss:Name=\"{SecurityElement.Escape(S.Name)}\">\n");
			sb.Append($"<Table ss:ExpandedColumnCount=\"{f.Cols}\" ss:ExpandedRowCount=\"{f.Rows}\" x:FullColumns=\"1\" x:FullRows=\"1\">\n");
			return sb.Append(rows).Append("</Table>\n</Worksheet>\n</Workbook>\n").ToString();
		}

		static string Html(int v) => $"#{v & 0xFF:X2}{(v >> 8) & 0xFF:X2}{(v >> 16) & 0xFF:X2}";
	}

	public sealed class RangeOffset
	{
		readonly Range r;
		internal RangeOffset(Range r) { this.r = r; }
		public Range this[int RowOffset, int ColumnOffset = 0] => r.Off(RowOffset, ColumnOffset);
	}

	public sealed class Areas : IEnumerable
	{
		readonly Range r;
		internal Areas(Range r) { this.r = r; }
		public int Count => r.A.Count;
		public IEnumerator GetEnumerator() => r.A.ToList().Select(a => new Range(r.S, new[] { a })).GetEnumerator();
	}

	/// <summary>Interior and Font: a colour is Excel's BGR number; a System.Drawing.Color is taken as its OLE colour; DBNull (mixed) is ignored.</summary>
	public abstract class ColorFormat
	{
		internal readonly Range R;
		readonly bool font;
		internal ColorFormat(Range r, bool font) { R = r; this.font = font; }

		public dynamic Color
		{
			get => R.ReadColor(font);
			set
			{
				if (value is System.Drawing.Color c) R.WriteColor(font, ColorTranslator.ToOle(c));
				else if (value != null && !(value is DBNull)) R.WriteColor(font, Convert.ToInt32((object)value));
			}
		}
	}

	public sealed class Interior : ColorFormat
	{
		internal Interior(Range r) : base(r, false) { }
	}

	public sealed class Font : ColorFormat
	{
		internal Font(Range r) : base(r, true) { }

		/// <summary>xlColorIndexAutomatic resets the font colour.</summary>
		public dynamic ColorIndex
		{
			set { if (Convert.ToInt32((object)value) == (int)XlColorIndex.xlColorIndexAutomatic) R.WriteColor(true, null); }
		}
	}
}
