// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel): worksheets with a sparse cell store (value, fill, font colour).
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
	internal class Cell
	{
		public object V;
		public int? Fill, Font;
		public Cell Clone() => (Cell)MemberwiseClone();
		public bool Empty => V == null && Fill == null && Font == null;
	}

	/// <summary>The worksheet interface of the real API; every sheet is a <see cref="Worksheet"/>.</summary>
	public class _Worksheet
	{
		internal readonly Workbook Book;
		internal Dictionary<long, Cell> Cells_ = new Dictionary<long, Cell>();
		internal HashSet<int> HidR = new HashSet<int>(), HidC = new HashSet<int>();
		internal int SplitRow, SplitCol, TopRow = 1, LeftCol = 1;
		internal Range Sel, ActCell;
		readonly List<WeakReference<Range>> live = new List<WeakReference<Range>>();
		int prune = 1024;
		string name;
		const int ViewRows = 30, ViewCols = 10;

		internal _Worksheet(Workbook book, string name)
		{
			Book = book;
			this.name = name;
			Sel = ActCell = At(1, 1);
		}

		Worksheet W => (Worksheet)this;
		public Application Application => Book.Application;
		public dynamic Parent => Book;
		public XlSheetVisibility Visible { get; set; } = XlSheetVisibility.xlSheetVisible;
		public SheetRange Range => new SheetRange(W);
		public Range Cells => new Range(W, new[] { new Area(1, 1, Xl.MaxR, Xl.MaxC) });

		public string Name
		{
			get => name;
			set
			{
				// Only duplicate names are rejected here; Excel also refuses empty names, names
				// over 31 characters and the characters : \ / ? * [ ].
				if (Book.List.Any(s => s != this && s.Name.Equals(value, StringComparison.OrdinalIgnoreCase))) throw new ArgumentException("Sheet name in use: " + value);
				name = value;
			}
		}

		/// <summary>Activates the workbook too.</summary>
		public void Activate()
		{
			Book.Activate();
			Book.SetActive(W);
		}

		/// <summary>Like Excel, fails unless the sheet's workbook is the active one.</summary>
		public void Select(object Replace = null)
		{
			if (Application.ActiveWorkbook != Book) throw new InvalidOperationException("Select method of Worksheet class failed");
			Book.SetActive(W);
		}

		public void Delete()
		{
			// There is no confirmation prompt here, whereas Excel asks before deleting a sheet
			// while DisplayAlerts is true.
			if (Book.List.Count(s => s.Visible == XlSheetVisibility.xlSheetVisible && s != this) == 0) throw new InvalidOperationException("Delete method of Worksheet class failed");
			Book.Remove(W);
		}

		/// <summary>Copies the sheet before Before (or after After), possibly into another workbook, and activates the copy.</summary>
		public void Copy(object Before = null, object After = null)
		{
			// With neither Before nor After, Excel puts the copy into a new workbook; this stub
			// throws instead.
			var t = (Worksheet)(Xl.Arg(Before) ?? Xl.Arg(After) ?? throw new NotSupportedException("Copy to a new workbook"));
			var wb = t.Book;
			var n = new Worksheet(wb, wb.Unique(name))
			{
				Cells_ = Cells_.ToDictionary(k => k.Key, k => k.Value.Clone()),
				HidR = new HashSet<int>(HidR), HidC = new HashSet<int>(HidC),
				SplitRow = SplitRow, SplitCol = SplitCol, Visible = Visible
			};
			wb.List.Insert(wb.List.IndexOf(t) + (Xl.Arg(Before) != null ? 0 : 1), n);
			wb.Activate();
			wb.SetActive(n);
		}

		/// <summary>Pastes the Application's clipboard at Destination or at this sheet's selection.</summary>
		public void Paste(object Destination = null, object Link = null)
		{
			var k = Application.Clipboard ?? throw new InvalidOperationException("Paste method of Worksheet class failed");
			var d = Xl.Arg(Destination) as Range ?? Sel;
			PasteClip(k, d.Row, d.Column);
		}

		internal void PasteClip(Clip k, int r0, int c0)
		{
			var dest = new Area(r0, c0, Math.Min(r0 + k.Src.Rows - 1, Xl.MaxR), Math.Min(c0 + k.Src.Cols - 1, Xl.MaxC));
			foreach (var t in In(dest)) Cells_.Remove(K(t.Item1, t.Item2));
			foreach (var t in k.Cells)
				if (dest.Has(r0 + t.Item1, c0 + t.Item2)) Cells_[K(r0 + t.Item1, c0 + t.Item2)] = t.Item3.Clone();
			var r = new Range(W, new[] { dest });
			Sel = r;
			ActCell = At(r0, c0);
			Changed(r);
		}

		internal static long K(int r, int c) => ((long)r << 16) | (uint)c;
		internal Cell Get(int r, int c) => Cells_.TryGetValue(K(r, c), out var x) ? x : null;
		internal Range At(int r, int c) => new Range(W, new[] { new Area(r, c, r, c) });
		internal void Changed(Range r) => Application.OnChange(W, r);

		internal void Put(int r, int c, Action<Cell> f)
		{
			var k = K(r, c);
			if (!Cells_.TryGetValue(k, out var x)) x = new Cell();
			f(x);
			if (x.Empty) Cells_.Remove(k); else Cells_[k] = x;
		}

		/// <summary>The stored cells inside an area: by coordinates for small areas, by the store for large ones.</summary>
		internal List<Tuple<int, int, Cell>> In(Area a)
		{
			var l = new List<Tuple<int, int, Cell>>();
			if (a.Size <= Cells_.Count)
			{
				for (int r = a.R1; r <= a.R2; r++)
					for (int c = a.C1; c <= a.C2; c++)
						if (Cells_.TryGetValue(K(r, c), out var x)) l.Add(Tuple.Create(r, c, x));
			}
			else
			{
				foreach (var kv in Cells_)
				{
					int r = (int)(kv.Key >> 16), c = (int)(kv.Key & 0xFFFF);
					if (a.Has(r, c)) l.Add(Tuple.Create(r, c, kv.Value));
				}
			}
			return l;
		}

		internal bool AnyValue(int r1, int c1, int r2, int c2)
		{
			var a = new Area(Math.Max(r1, 1), Math.Max(c1, 1), Math.Min(r2, Xl.MaxR), Math.Min(c2, Xl.MaxC));
			return a.R1 <= a.R2 && a.C1 <= a.C2 && In(a).Any(t => t.Item3.V != null);
		}

		internal void Track(Range r)
		{
			lock (live)
			{
				live.Add(new WeakReference<Range>(r));
				if (live.Count < prune) return;
				live.RemoveAll(w => !w.TryGetTarget(out _));
				prune = Math.Max(1024, live.Count * 2);
			}
		}

		/// <summary>Inserts (n &gt; 0) or deletes (n &lt; 0) whole rows or columns at <paramref name="at"/>: cells, hidden flags and every live Range move.</summary>
		internal void Shift(bool cols, int at, int n)
		{
			int max = cols ? Xl.MaxC : Xl.MaxR;
			Func<int, int> map = x => n > 0 ? (x >= at ? x + n : x) : (x < at ? x : x < at - n ? -1 : x + n);
			var moved = new Dictionary<long, Cell>();
			foreach (var kv in Cells_)
			{
				int r = (int)(kv.Key >> 16), c = (int)(kv.Key & 0xFFFF), v = map(cols ? c : r);
				if (v >= 1 && v <= max) moved[cols ? K(r, v) : K(v, c)] = kv.Value;
			}
			Cells_ = moved;
			var hid = new HashSet<int>((cols ? HidC : HidR).Select(map).Where(v => v >= 1 && v <= max));
			if (cols) HidC = hid; else HidR = hid;
			lock (live)
				foreach (var w in live)
					if (w.TryGetTarget(out var r)) r.Move(cols, at, n);
		}

		internal void SetSel(Range sel, Range act, bool raise)
		{
			Sel = sel;
			ActCell = act;
			Follow(act.Row, act.Column);
			if (raise) Application.OnSelectionChange(W, sel);
		}

		internal Range View()
		{
			int r1 = Math.Max(TopRow, SplitRow + 1), c1 = Math.Max(LeftCol, SplitCol + 1);
			return new Range(W, new[] { new Area(r1, c1, Last(r1, ViewRows - SplitRow, HidR, Xl.MaxR), Last(c1, ViewCols - SplitCol, HidC, Xl.MaxC)) });
		}

		void Follow(int r, int c)
		{
			var v = View();
			if (r > SplitRow && r < v.Row) TopRow = r;
			else if (r > SplitRow && r > v.A[0].R2) TopRow = First(r, ViewRows - SplitRow, HidR);
			if (c > SplitCol && c < v.Column) LeftCol = c;
			else if (c > SplitCol && c > v.A[0].C2) LeftCol = First(c, ViewCols - SplitCol, HidC);
		}

		static int Last(int x, int n, HashSet<int> hid, int max)
		{
			for (n = Math.Max(n, 1); x < max; x++) if (!hid.Contains(x) && --n == 0) break;
			return x;
		}

		static int First(int x, int n, HashSet<int> hid)
		{
			for (n = Math.Max(n, 1); x > 1; x--) if (!hid.Contains(x) && --n == 0) break;
			return x;
		}

		internal void Load(IXLWorksheet xs, XLWorkbook x)
		{
			Visible = xs.Visibility == XLWorksheetVisibility.Visible ? XlSheetVisibility.xlSheetVisible
				: xs.Visibility == XLWorksheetVisibility.Hidden ? XlSheetVisibility.xlSheetHidden : XlSheetVisibility.xlSheetVeryHidden;
			SplitRow = xs.SheetView.SplitRow;
			SplitCol = xs.SheetView.SplitColumn;
			foreach (var c in xs.CellsUsed(XLCellsUsedOptions.All))
			{
				// A formula cell keeps only its cached value, so the formula itself and any
				// recalculation are lost, unlike in Excel; number formats and other styles apart
				// from fill and font colour are not read either.
				object v = c.HasFormula ? c.CachedValue : c.Value;
				var s = c.Style;
				int? fill = s.Fill.PatternType == XLFillPatternValues.None ? null : Bgr(s.Fill.BackgroundColor, x);
				var fc = s.Font.FontColor;
				int? font = fc.ColorType == XLColorType.Indexed && fc.Indexed == 64 ? null : Bgr(fc, x);
				if (font == 0) font = null; // black reads as automatic (0) anyway
				Put(c.Address.RowNumber, c.Address.ColumnNumber, k => { k.V = Xl.Norm(v); k.Fill = fill; k.Font = font; });
			}
			foreach (var r in xs.Rows()) if (r.IsHidden) HidR.Add(r.RowNumber());
			foreach (var c in xs.Columns()) if (c.IsHidden) HidC.Add(c.ColumnNumber());
		}

		static int? Bgr(XLColor k, XLWorkbook x)
		{
			if (k == null || !k.HasValue) return null;
			var c = k.ColorType == XLColorType.Theme ? x.Theme.ResolveThemeColor(k.ThemeColor).Color : k.Color;
			return c.R | c.G << 8 | c.B << 16;
		}

		static XLColor Rgb(int v) => XLColor.FromArgb(v & 0xFF, (v >> 8) & 0xFF, (v >> 16) & 0xFF);

		internal void Store(IXLWorksheet xs)
		{
			foreach (var kv in Cells_)
			{
				var c = xs.Cell((int)(kv.Key >> 16), (int)(kv.Key & 0xFFFF));
				var x = kv.Value;
				if (x.V is string s) c.SetValue(s);
				else if (x.V != null) c.Value = x.V;
				if (x.Fill != null) c.Style.Fill.BackgroundColor = Rgb(x.Fill.Value);
				if (x.Font != null) c.Style.Font.FontColor = Rgb(x.Font.Value);
			}
			foreach (var r in HidR) xs.Row(r).Hide();
			foreach (var c in HidC) xs.Column(c).Hide();
			xs.Visibility = Visible == XlSheetVisibility.xlSheetVisible ? XLWorksheetVisibility.Visible
				: Visible == XlSheetVisibility.xlSheetHidden ? XLWorksheetVisibility.Hidden : XLWorksheetVisibility.VeryHidden;
			if (SplitRow > 0 || SplitCol > 0) xs.SheetView.Freeze(SplitRow, SplitCol);
		}
	}

	public sealed class Worksheet : _Worksheet
	{
		internal Worksheet(Workbook book, string name) : base(book, name) { }
	}

	/// <summary>Worksheet.Range[..]: an address ("A1", "$A$1:$C$4", "A1:B2,D4", "$6:$7") or two corner cells/ranges.</summary>
	public sealed class SheetRange
	{
		readonly Worksheet s;
		internal SheetRange(Worksheet s) { this.s = s; }

		public Range this[object Cell1, object Cell2 = null]
		{
			get
			{
				var a = Cell1 is Range r1 ? r1 : new Range(s, ((string)Cell1).Split(',').Select(Xl.Parse));
				if (Xl.Arg(Cell2) == null) return a;
				var b = Cell2 is Range r2 ? r2 : new Range(s, ((string)Cell2).Split(',').Select(Xl.Parse));
				var all = a.A.Concat(b.A).ToList();
				return new Range(s, new[] { new Area(all.Min(x => x.R1), all.Min(x => x.C1), all.Max(x => x.R2), all.Max(x => x.C2)) });
			}
		}
	}
}
