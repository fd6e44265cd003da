// Stand-in for the comparison engine of ExcelDiff.exe: compares the areas of a project's pages and writes the result workbook.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ExcelDiff.Models;
using ExcelDiffCmn.Models;

namespace ExcelDiff
{
	internal static class Comparer
	{
		private static readonly XLColor noExist = XLColor.FromArgb(128, 128, 128);
		private static readonly XLColor noExistFont = XLColor.FromArgb(255, 255, 255);
		private static readonly XLColor[] add = { XLColor.FromArgb(0, 112, 192), XLColor.FromArgb(0, 176, 80), XLColor.FromArgb(112, 48, 160) };
		private static readonly XLColor[] change = { XLColor.FromArgb(255, 192, 0), XLColor.FromArgb(255, 102, 0), XLColor.FromArgb(255, 0, 128) };

		/// <summary>The compared area of one file: the cells from A1 to the last used cell.</summary>
		private class Area
		{
			public object[,] Values = new object[0, 0];
			public string Address = "";
			public int Rows { get { return this.Values.GetLength(0); } }
			public int Columns { get { return this.Values.GetLength(1); } }
		}

		/// <summary>Compares the pages and writes the result workbook.</summary>
		public static void Write(IEnumerable<ProjectPageModel> pages, OptionItemModel option, string resultFileName)
		{
			var books = new Dictionary<string, XLWorkbook>();
			try
			{
				using (var result = new XLWorkbook())
				{
					foreach (var page in pages)
					{
						var areas = page.Files.Select(f => read(f, books)).ToArray();
						writeSheet(result.AddWorksheet(page.PageName), page, areas, option);
					}
					var msg = result.AddWorksheet("ExcelDiff_msg");
					msg.Cell(1, 1).SetValue("CONST_VERSION");
					msg.Cell(1, 2).SetValue("5.2.0.0");
					msg.Visibility = XLWorksheetVisibility.Hidden;
					result.SaveAs(resultFileName);
				}
			}
			finally
			{
				books.Values.ToList().ForEach(a => a.Dispose());
			}
		}

		/// <summary>Builds the pages of a book comparison: one per sheet name, in first-seen order.</summary>
		public static List<ProjectPageModel> GetPages(string[] fileNames)
		{
			var sheets = fileNames.Select(f =>
			{
				using (var book = open(f))
				{
					return book.Worksheets.Select(a => a.Name).ToList();
				}
			}).ToList();
			return sheets.SelectMany(a => a).Distinct().Select(name => new ProjectPageModel(name,
				fileNames.Select((f, i) => new ProjectFileModel { FileName = Path.GetFullPath(f), AreaName = sheets[i].Contains(name) ? name : "" }))).ToList();
		}

		private static XLWorkbook open(string fileName)
		{
			// Shared read: the file may be open in Excel.
			using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				return new XLWorkbook(stream);
			}
		}

		private static Area read(ProjectFileModel file, Dictionary<string, XLWorkbook> books)
		{
			var area = new Area();
			if (file.IsAreaNothing)
			{
				return area;
			}
			XLWorkbook book;
			if (!books.TryGetValue(file.FileName, out book))
			{
				books[file.FileName] = book = open(file.FileName);
			}
			var used = book.Worksheet(file.AreaName).RangeUsed();
			if (used != null)
			{
				var last = used.RangeAddress.LastAddress;
				area.Values = new object[last.RowNumber, last.ColumnNumber];
				area.Address = "A1:" + last.ToStringRelative();
				foreach (var cell in used.CellsUsed())
				{
					var v = cell.Value;
					area.Values[cell.Address.RowNumber - 1, cell.Address.ColumnNumber - 1] = "".Equals(v) ? null : v;
				}
			}
			return area;
		}

		private static string key(object value, bool ignoreCase)
		{
			var s = value as string;
			if (s != null)
			{
				return "s" + (ignoreCase ? s.ToUpperInvariant() : s);
			}
			return value == null ? "" : "v" + Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static object get(Area area, int row, int column)
		{
			return row >= 0 && row < area.Rows && column < area.Columns ? area.Values[row, column] : null;
		}

		/// <summary>Longest common subsequence of two index ranges under match (pairs in order).</summary>
		private static List<int[]> lcs(int n, int m, Func<int, int, bool> match)
		{
			int p = 0, s = 0;
			while (p < n && p < m && match(p, p)) p++;
			while (s < n - p && s < m - p && match(n - 1 - s, m - 1 - s)) s++;
			int rows = n - p - s, cols = m - p - s;
			var t = new int[rows + 1, cols + 1];
			for (int x = rows - 1; x >= 0; x--)
				for (int y = cols - 1; y >= 0; y--)
					t[x, y] = match(p + x, p + y) ? t[x + 1, y + 1] + 1 : Math.Max(t[x + 1, y], t[x, y + 1]);
			var pairs = Enumerable.Range(0, p).Select(k => new[] { k, k }).ToList();
			for (int x = 0, y = 0; x < rows && y < cols;)
			{
				if (match(p + x, p + y)) pairs.Add(new[] { p + x++, p + y++ });
				else if (t[x + 1, y] >= t[x, y + 1]) x++;
				else y++;
			}
			pairs.AddRange(Enumerable.Range(0, s).Select(k => new[] { n - s + k, m - s + k }));
			return pairs;
		}

		/// <summary>Two files: rows aligned by content (equal rows over the common columns); between them, rows that share most values are paired as changed rows.</summary>
		private static List<int[]> alignRows(Area a, Area b, bool ignoreCase)
		{
			int width = Math.Min(a.Columns, b.Columns);
			Func<Area, int, string[]> rowKey = (area, r) => Enumerable.Range(0, width).Select(c => key(area.Values[r, c], ignoreCase)).ToArray();
			var ka = Enumerable.Range(0, a.Rows).Select(r => rowKey(a, r)).ToArray();
			var kb = Enumerable.Range(0, b.Rows).Select(r => rowKey(b, r)).ToArray();
			var rows = new List<int[]>();
			int i = 0, j = 0;
			foreach (var m in lcs(ka.Length, kb.Length, (x, y) => ka[x].SequenceEqual(kb[y])).Concat(new[] { new[] { ka.Length, kb.Length } }))
			{
				int gi = i, gj = j, la = m[0] - i, lb = m[1] - j;
				var pairs = la == lb
					? Enumerable.Range(0, la).Select(k => new[] { k, k }).ToList()
					: lcs(la, lb, (x, y) =>
					{
						int same = Enumerable.Range(0, width).Count(c => ka[gi + x][c] != "" && ka[gi + x][c] == kb[gj + y][c]);
						return same > 0 && 2 * same >= Math.Max(ka[gi + x].Count(v => v != ""), kb[gj + y].Count(v => v != ""));
					});
				foreach (var p in pairs.Concat(new[] { new[] { la, lb } }))
				{
					for (; i < gi + p[0]; i++) rows.Add(new[] { i, -1 });
					for (; j < gj + p[1]; j++) rows.Add(new[] { -1, j });
					if (p[0] < la) rows.Add(new[] { i++, j++ });
				}
				if (m[0] < ka.Length) rows.Add(new[] { i++, j++ });
			}
			return rows;
		}

		private static void writeSheet(IXLWorksheet ws, ProjectPageModel page, Area[] areas, OptionItemModel option)
		{
			int files = areas.Length;
			var rows = files == 2
				? alignRows(areas[0], areas[1], option.IgnoreCase)
				: Enumerable.Range(0, areas.Max(a => a.Rows)).Select(r => areas.Select(a => r < a.Rows ? r : -1).ToArray()).ToList();
			int columns = areas.Max(a => a.Columns);
			int top = files == 2 ? 11 : 15;

			ws.Cell(1, 1).SetValue("ExcelDiff Information");
			ws.Cell(1, 2).SetValue("Not exist").Style.Fill.SetBackgroundColor(noExist).Font.SetFontColor(noExistFont);
			ws.Cell(top, 1).SetValue("ExcelDiff Comparison Result");
			ws.Cell(top + 1, 1).SetValue(option.Name);
			for (int c = 0; c < columns; c++)
			{
				ws.Cell(top + 1, c + 2).SetValue(string.Join(",", areas.Select(a => c < a.Columns ? c + 1 : 0)));
			}

			bool changed = false;
			for (int k = 0; k < rows.Count; k++)
			{
				var differs = Enumerable.Range(0, columns).Select(c => areas.Select((a, i) => key(get(a, rows[k][i], c), option.IgnoreCase)).Distinct().Count() > 1).ToArray();
				for (int i = 0; i < files; i++)
				{
					int row = top + 2 + k * files + i;
					// A row the file lacks gets "-" in column A, so that no result row is blank (Excel's CurrentRegion stops at a blank row).
					if (rows[k][i] >= 0) ws.Cell(row, 1).Value = rows[k][i] + 1; else ws.Cell(row, 1).SetValue("-");
					for (int c = 0; c < columns; c++)
					{
						Func<int, bool> has = f => rows[k][f] >= 0 && c < areas[f].Columns;
						var cell = ws.Cell(row, c + 2);
						XLColor fill = !has(i) ? noExist
							: Enumerable.Range(0, files).Any(f => !has(f)) ? add[i]
							: differs[c] ? change[i] : null;
						if (has(i))
						{
							var v = areas[i].Values[rows[k][i], c];
							if (v is string) cell.SetValue((string)v); else cell.Value = v;
						}
						if (fill != null)
						{
							cell.Style.Fill.BackgroundColor = fill;
							changed = true;
						}
					}
				}
			}

			for (int i = 0; i < files; i++)
			{
				int n = 2 + 4 * i;
				var file = page.Files[i];
				ws.Cell(n, 1).SetValue("File " + (i + 1));
				ws.Cell(n, 2).SetValue("Added").Style.Fill.BackgroundColor = add[i];
				ws.Cell(n, 3).SetValue("Changed");
				if (i > 0 || changed)
				{
					ws.Cell(n, 3).Style.Fill.BackgroundColor = change[i];
				}
				ws.Cell(n, 4).SetValue(file.FileName);
				ws.Cell(n + 1, 1).SetValue("Area type");
				ws.Cell(n + 1, 2).SetValue("Added").Style.Font.FontColor = add[i];
				ws.Cell(n + 1, 3).SetValue("Changed").Style.Font.FontColor = change[i];
				ws.Cell(n + 1, 4).SetValue(file.AreaType.ToString());
				ws.Cell(n + 2, 1).SetValue("Area name");
				ws.Cell(n + 3, 1).SetValue("Range");
				if (!file.IsAreaNothing)
				{
					ws.Cell(n + 2, 4).SetValue(file.AreaName);
					ws.Cell(n + 3, 4).SetValue(areas[i].Address);
				}
			}
		}
	}
}
