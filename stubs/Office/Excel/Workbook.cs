// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel): workbooks, read and written as .xlsx through ClosedXML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
	public class Workbook
	{
		internal readonly List<Worksheet> List = new List<Worksheet>();
		internal Worksheet Act;
		FileStream hold;
		bool readOnly;

		/// <summary>Reads the file; it stays open (others may only read it) until the book closes, as in Excel.</summary>
		internal Workbook(Application app, string path, bool readOnly)
		{
			Application = app;
			Worksheets = new Sheets(this);
			this.readOnly = readOnly;
			Hold(path);
			var ms = new MemoryStream();
			hold.CopyTo(ms);
			ms.Position = 0;
			using (var x = new XLWorkbook(ms))
			{
				foreach (var xs in x.Worksheets)
				{
					var ws = new Worksheet(this, xs.Name);
					ws.Load(xs, x);
					List.Add(ws);
					if (xs.TabActive) Act = ws;
				}
			}
			if (Act == null) Act = List.First(s => s.Visible == XlSheetVisibility.xlSheetVisible);
		}

		public Application Application { get; }
		public Sheets Worksheets { get; }
		public string Name { get; private set; }
		public string FullName { get; private set; }
		public dynamic ActiveSheet => Act;

		public void Activate() => Application.Workbooks.Activate(this);

		internal void SetActive(Worksheet ws)
		{
			if (Act == ws) return;
			Act = ws;
			Application.OnSheetActivate(ws);
		}

		public void Save()
		{
			if (readOnly) throw new IOException(Name + " is read-only.");
			Write(FullName);
		}

		public void SaveAs(string Filename)
		{
			Write(Path.GetFullPath(Filename));
			readOnly = false;
		}

		/// <summary>Raises WorkbookBeforeClose (which may cancel), saves if SaveChanges is true, releases the file.</summary>
		public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
		{
			if (Application.OnBeforeClose(this)) return;
			// An omitted SaveChanges closes without saving and without a prompt, whereas Excel
			// asks about unsaved changes while DisplayAlerts is true.
			if (SaveChanges is bool b && b)
			{
				if (Xl.Arg(Filename) is string f) SaveAs(f); else Save();
			}
			hold.Dispose();
			Application.Workbooks.Remove(this);
		}

		void Hold(string path)
		{
			hold = new FileStream(path, FileMode.Open, FileAccess.Read, readOnly ? FileShare.ReadWrite | FileShare.Delete : FileShare.Read);
			FullName = path;
			Name = Path.GetFileName(path);
		}

		void Write(string path)
		{
			// Unlike Excel, which keeps the whole workbook, a save here writes a new file from the
			// stored values, fills, font colours, hidden rows and columns, sheet visibility and
			// frozen panes only, so formulas, number formats and all other content of the source
			// file are not written.
			using (var x = new XLWorkbook())
			{
				foreach (var ws in List) ws.Store(x.Worksheets.Add(ws.Name));
				x.Worksheet(Act.Name).SetTabActive();
				hold.Dispose();
				x.SaveAs(path);
			}
			Hold(path);
		}

		internal void Remove(Worksheet ws)
		{
			int i = List.IndexOf(ws);
			List.Remove(ws);
			if (Act != ws) return;
			var next = List.Skip(i).Concat(List.Take(i).Reverse()).First(s => s.Visible == XlSheetVisibility.xlSheetVisible);
			SetActive(next);
		}

		internal string Unique(string name)
		{
			var n = name;
			for (int i = 2; List.Any(s => s.Name == n); i++) n = $"{name} ({i})";
			return n;
		}
	}

	/// <summary>A workbook's worksheets, by name or 1-based index.</summary>
	public class Sheets : IEnumerable
	{
		readonly Workbook wb;
		internal Sheets(Workbook wb) { this.wb = wb; }

		public int Count => wb.List.Count;
		public dynamic this[object Index] => Index is string s
			? wb.List.FirstOrDefault(w => w.Name.Equals(s, StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException("No sheet " + s)
			: wb.List[Convert.ToInt32(Index) - 1];
		public IEnumerator GetEnumerator() => wb.List.ToList().GetEnumerator();

		/// <summary>Adds a new empty sheet before the active one (or Before/After) and activates it.</summary>
		public dynamic Add(object Before = null, object After = null, object Count = null, object Type = null)
		{
			int n = wb.List.Count + 1;
			while (wb.List.Any(s => s.Name == "Sheet" + n)) n++;
			var ws = new Worksheet(wb, "Sheet" + n);
			wb.List.Insert(Xl.Arg(Before) is Worksheet b ? wb.List.IndexOf(b) : Xl.Arg(After) is Worksheet a ? wb.List.IndexOf(a) + 1 : wb.List.IndexOf(wb.Act), ws);
			wb.Activate();
			wb.SetActive(ws);
			return ws;
		}
	}
}
