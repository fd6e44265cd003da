// Stand-in for the comparison program's models (ExcelDiff.exe): project, pages, files, options.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ExcelDiffCmn.Enums;
using ExcelDiffCmn.Models;

namespace ExcelDiff.Models
{
	/// <summary>A comparison project: pages, result file. Saved as tab-separated lines.</summary>
	public class ProjectModel
	{
		public List<ProjectPageModel> Pages { get; } = new List<ProjectPageModel>();
		public string ResultFileName { get; set; }
		public bool ResultFileOpenOption { get; set; }

		/// <summary>Adds a page; index counts from the end of the list (0 appends).</summary>
		public void AddPageModel(ProjectPageModel page, int index)
		{
			this.Pages.Insert(this.Pages.Count - index, page);
		}

		public void Write(string fileName)
		{
			var lines = new List<string> { "Result\t" + this.ResultFileName, "Open\t" + this.ResultFileOpenOption };
			foreach (var page in this.Pages)
			{
				lines.Add(string.Join("\t", "Page", page.PageName, page.Selected));
				lines.AddRange(page.Files.Select(f => string.Join("\t", "File", f.FileName, f.AreaType, f.AreaName)));
			}
			File.WriteAllLines(fileName, lines, Encoding.UTF8);
		}

		public static ProjectModel Read(string fileName)
		{
			var model = new ProjectModel();
			foreach (var f in File.ReadAllLines(fileName, Encoding.UTF8).Select(a => a.Split('\t')))
			{
				switch (f[0])
				{
					case "Result": model.ResultFileName = f[1]; break;
					case "Open": model.ResultFileOpenOption = bool.Parse(f[1]); break;
					case "Page": model.Pages.Add(new ProjectPageModel(f[1], new ProjectFileModel[0]) { Selected = bool.Parse(f[2]) }); break;
					case "File":
						model.Pages.Last().Files.Add(new ProjectFileModel { FileName = f[1], AreaType = (AreaType)Enum.Parse(typeof(AreaType), f[2]), AreaName = f[3] });
						break;
				}
			}
			return model;
		}
	}

	/// <summary>One comparison: the same area in two or three files.</summary>
	public class ProjectPageModel
	{
		internal List<ProjectFileModel> Files;

		internal ProjectPageModel(string name, IEnumerable<ProjectFileModel> files)
		{
			this.PageName = name;
			this.Files = files.ToList();
		}

		/// <summary>From the header block of a result sheet (A1's current region): file i has File/path in row 2+4i, area type below, area name below that (column D).</summary>
		public ProjectPageModel(string name, object[,] headerValues, CultureInfo culture)
			: this(name, new ProjectFileModel[0])
		{
			int r0 = headerValues.GetLowerBound(0), c0 = headerValues.GetLowerBound(1);
			for (int n = 1; n + 2 <= headerValues.GetUpperBound(0) - r0 && headerValues[r0 + n, c0] != null; n += 4)
			{
				this.Files.Add(new ProjectFileModel
				{
					FileName = headerValues[r0 + n, c0 + 3] as string,
					AreaType = (AreaType)Enum.Parse(typeof(AreaType), (string)headerValues[r0 + n + 1, c0 + 3]),
					AreaName = headerValues[r0 + n + 2, c0 + 3] as string,
				});
			}
		}

		public string PageName { get; set; }
		public bool Selected { get; set; } = true;

		/// <summary>File i of the page; null where the page has no file i.</summary>
		public ProjectFileModel GetProjectPageFile(int index)
		{
			return index < this.Files.Count ? this.Files[index] : null;
		}
	}

	public class ProjectFileModel
	{
		public string FileName { get; set; }
		public AreaType AreaType { get; set; }
		public string AreaName { get; set; }

		/// <summary>The file lacks the area.</summary>
		public bool IsAreaNothing
		{
			get { return string.IsNullOrEmpty(this.AreaName); }
		}
	}

	public class OptionListModel
	{
		private static OptionListModel instance;

		public static OptionListModel GetInstance()
		{
			return instance ?? (instance = new OptionListModel());
		}

		private OptionListModel()
		{
			this.List = new List<OptionItemModel> { new OptionItemModel { Name = "Default" }, new OptionItemModel { Name = "Ignore case", IgnoreCase = true } };
			this.CurrentItem = this.List[0];
		}

		public List<OptionItemModel> List { get; private set; }
		public OptionItemModel CurrentItem { get; set; }
	}
}
