// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel): the Application, its workbooks and window.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Microsoft.Office.Interop.Excel
{
	public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }
	public enum XlRangeValueDataType { xlRangeValueDefault = 10, xlRangeValueXMLSpreadsheet = 11, xlRangeValueMSPersistXML = 12 }
	public enum XlCellType { xlCellTypeLastCell = 11 }
	public enum XlInsertShiftDirection { xlShiftDown = -4121, xlShiftToRight = -4161 }
	public enum XlDeleteShiftDirection { xlShiftUp = -4162, xlShiftToLeft = -4159 }
	public enum XlColorIndex { xlColorIndexAutomatic = -4105, xlColorIndexNone = -4142 }

	public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
	public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
	public delegate void AppEvents_SheetActivateEventHandler(object Sh);
	public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);
	public delegate void AppEvents_SheetChangeEventHandler(object Sh, Range Target);

	/// <summary>One Excel instance; every instance made is listed in <see cref="Instances"/> until it quits.</summary>
	public class Application
	{
		/// <summary>
		/// Excel's object model has no such list; this stub records each Application here until
		/// Quit, so the instances can be reached without the COM running-object lookup that real
		/// Excel instances need.
		/// </summary>
		public static IList<Application> Instances { get; } = new List<Application>();

		internal Workbook Active;
		internal Clip Clipboard;

		public Application()
		{
			Workbooks = new Workbooks(this);
			lock (Instances) Instances.Add(this);
		}

		public Workbooks Workbooks { get; }
		public Workbook ActiveWorkbook => Active;
		public dynamic ActiveSheet => Active?.Act;
		public Range ActiveCell => Active?.Act.ActCell;
		public Window ActiveWindow => Active == null ? null : new Window(Active.Act);
		public bool EnableEvents { get; set; } = true;
		/// <summary>
		/// ScreenUpdating, DisplayAlerts, IgnoreRemoteRequests and Visible are only stored and
		/// change nothing in this stub, unlike in Excel; of these flags only EnableEvents is read,
		/// by the event raisers below.
		/// </summary>
		public bool ScreenUpdating { get; set; } = true;
		public bool DisplayAlerts { get; set; } = true;
		public bool IgnoreRemoteRequests { get; set; }
		public bool Visible { get; set; }

		public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
		public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
		public event AppEvents_SheetActivateEventHandler SheetActivate;
		public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
		public event AppEvents_SheetChangeEventHandler SheetChange;

		internal void OnWorkbookActivate(Workbook wb) { if (EnableEvents) WorkbookActivate?.Invoke(wb); }
		internal bool OnBeforeClose(Workbook wb) { bool cancel = false; if (EnableEvents) WorkbookBeforeClose?.Invoke(wb, ref cancel); return cancel; }
		internal void OnSheetActivate(Worksheet ws) { if (EnableEvents) SheetActivate?.Invoke(ws); }
		internal void OnSelectionChange(Worksheet ws, Range r) { if (EnableEvents) SheetSelectionChange?.Invoke(ws, r); }
		internal void OnChange(Worksheet ws, Range r) { if (EnableEvents) SheetChange?.Invoke(ws, r); }

		/// <summary>Brings Excel's window to the front: there is no window here, so nothing changes.</summary>
		public void Activate() { }

		/// <summary>Closes every workbook without saving and ends this instance.</summary>
		public void Quit()
		{
			// DisplayAlerts is not consulted, so unsaved changes are dropped silently, whereas
			// Excel asks about them while DisplayAlerts is true.
			foreach (var wb in Workbooks.List.ToList()) wb.Close(false);
			lock (Instances) Instances.Remove(this);
		}

		/// <summary>Activates the reference's workbook and sheet and selects it; Scroll true puts it at the window's top left.</summary>
		public void Goto(object Reference = null, object Scroll = null)
		{
			var r = Reference as Range;
			if (r == null)
			{
				// This stub parses only A1-style text such as "Sheet1!B2", where Excel takes
				// R1C1-style text; an omitted Reference gives a null here and fails, while Excel
				// returns to the range of the previous Goto.
				var s = (string)Reference;
				int i = s.LastIndexOf('!');
				var ws = i < 0 ? Active.Act : (Worksheet)Active.Worksheets[s.Substring(0, i).Trim('\'')];
				r = ws.Range[s.Substring(i + 1)];
			}
			var sh = r.S;
			sh.Activate();
			sh.SetSel(r, sh.At(r.Row, r.Column), true);
			if (Scroll is bool b && b)
			{
				if (r.Row > sh.SplitRow) sh.TopRow = r.Row;
				if (r.Column > sh.SplitCol) sh.LeftCol = r.Column;
			}
		}

		public Range Intersect(Range Arg1, Range Arg2, params Range[] Args)
		{
			var cur = Arg1;
			foreach (var n in new[] { Arg2 }.Concat(Args))
			{
				Same(cur, n);
				var a = cur.A.SelectMany(x => n.A.Select(y => x.Cross(y))).Where(x => x != null).ToList();
				if (a.Count == 0) return null;
				cur = new Range(cur.S, a);
			}
			return cur;
		}

		/// <summary>Keeps one area per argument area, in argument order.</summary>
		public Range Union(Range Arg1, Range Arg2, params Range[] Args)
		{
			var all = new[] { Arg1, Arg2 }.Concat(Args).ToList();
			all.ForEach(x => Same(Arg1, x));
			return new Range(Arg1.S, all.SelectMany(x => x.A));
		}

		static void Same(Range a, Range b)
		{
			if (a.S != b.S) throw new ArgumentException("Ranges are on different sheets.");
		}
	}

	public class Workbooks : IEnumerable
	{
		readonly Application app;
		internal readonly List<Workbook> List = new List<Workbook>();
		readonly List<Workbook> recent = new List<Workbook>();

		internal Workbooks(Application app) { this.app = app; }

		public int Count => List.Count;
		public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();

		/// <summary>Opens an .xlsx (or returns the book already open from that path) and activates it.</summary>
		public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
			object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
			object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
		{
			// Only Filename and ReadOnly are used; the other arguments (UpdateLinks, Password,
			// Format and the rest) are ignored here, where Excel acts on them, and the file must
			// be an .xlsx that ClosedXML can read.
			var full = Path.GetFullPath(Filename);
			var wb = List.FirstOrDefault(b => b.FullName == full);
			if (wb == null)
			{
				wb = new Workbook(app, full, ReadOnly is bool ro && ro);
				List.Add(wb);
			}
			wb.Activate();
			return wb;
		}

		internal void Activate(Workbook wb)
		{
			recent.Remove(wb);
			recent.Insert(0, wb);
			if (app.Active == wb) return;
			app.Active = wb;
			app.OnWorkbookActivate(wb);
		}

		internal void Remove(Workbook wb)
		{
			List.Remove(wb);
			recent.Remove(wb);
			if (app.Active != wb) return;
			app.Active = null;
			if (recent.Count > 0) Activate(recent[0]);
		}
	}

	/// <summary>The active sheet's view: a fixed size of rows and columns that scrolls to keep the active cell in sight.</summary>
	public class Window
	{
		readonly Worksheet s;
		internal Window(Worksheet s) { this.s = s; }
		public Range VisibleRange => s.View();
		public int SplitRow => s.SplitRow;
		public int SplitColumn => s.SplitCol;
	}

	internal static class Xl
	{
		public const int MaxR = 1048576, MaxC = 16384;

		public static object Arg(object o) => o is Missing ? null : o;

		/// <summary>Values as Excel keeps them: numbers as double, "" as empty.</summary>
		public static object Norm(object v)
		{
			if (v == null || v is DBNull || v is Missing || v as string == "") return null;
			if (v is string || v is bool || v is double || v is DateTime) return v;
			if (v is TimeSpan t) return t.TotalDays;
			if (v is char) return v.ToString();
			var tc = Convert.GetTypeCode(v);
			return tc >= TypeCode.SByte && tc <= TypeCode.Decimal ? Convert.ToDouble(v) : v.ToString();
		}

		public static string Col(int c) => c <= 0 ? "" : Col((c - 1) / 26) + (char)('A' + (c - 1) % 26);

		/// <summary>"A1", "$A$1:$C$4", "A:C", "$6:$7".</summary>
		public static Area Parse(string s)
		{
			var p = s.Replace("$", "").Trim().Split(':');
			int r1, c1, r2, c2;
			Ref(p[0], out r1, out c1);
			if (p.Length > 1) Ref(p[1], out r2, out c2); else { r2 = r1; c2 = c1; }
			if (r1 == 0) { r1 = 1; r2 = MaxR; }
			if (c1 == 0) { c1 = 1; c2 = MaxC; }
			return new Area(Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2));
		}

		static void Ref(string t, out int r, out int c)
		{
			int i = 0;
			c = 0;
			for (; i < t.Length && char.IsLetter(t[i]); i++) c = c * 26 + char.ToUpperInvariant(t[i]) - 'A' + 1;
			r = i < t.Length ? int.Parse(t.Substring(i)) : 0;
		}
	}

	internal class Area
	{
		public readonly int R1, C1, R2, C2;
		public Area(int r1, int c1, int r2, int c2) { R1 = r1; C1 = c1; R2 = r2; C2 = c2; }
		public int Rows => R2 - R1 + 1;
		public int Cols => C2 - C1 + 1;
		public long Size => (long)Rows * Cols;
		public bool Has(int r, int c) => r >= R1 && r <= R2 && c >= C1 && c <= C2;
		public Area Cross(Area b)
		{
			int r1 = Math.Max(R1, b.R1), c1 = Math.Max(C1, b.C1), r2 = Math.Min(R2, b.R2), c2 = Math.Min(C2, b.C2);
			return r1 <= r2 && c1 <= c2 ? new Area(r1, c1, r2, c2) : null;
		}
		public override string ToString()
		{
			if (C1 == 1 && C2 == Xl.MaxC) return $"${R1}:${R2}";
			if (R1 == 1 && R2 == Xl.MaxR) return $"${Xl.Col(C1)}:${Xl.Col(C2)}";
			var s = $"${Xl.Col(C1)}${R1}";
			return Size == 1 ? s : s + $":${Xl.Col(C2)}${R2}";
		}
	}
}
