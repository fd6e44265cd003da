// Stand-in for the maker's shared library ExcelDiffCmn (registry, licence, command line, enums) used by ExcelDiff.exe and the add-in.
using System;
using System.Diagnostics;
using System.IO;
using ExcelDiffCmn.Enums;

namespace ExcelDiffCmn
{
	public static class Reg
	{
		/// <summary>The install folder: the folder of ExcelDiff.exe.</summary>
		public static string GetPath()
		{
			return Path.GetDirectoryName(typeof(Reg).Assembly.Location);
		}

		/// <summary>This stand-in of the licence check knows no licence: always false.</summary>
		public static bool IsProduct()
		{
			return false;
		}

		public static string GetLicenseKey()
		{
			return null;
		}
	}

	public class ProductLicense
	{
		/// <summary>This stand-in refuses every key.</summary>
		public ProductLicense(string key)
		{
			this.LicType = LicTypes.None;
		}

		public LicTypes LicType { get; private set; }
	}

	public class CommandLineArgs
	{
		public ProcessType ProcessType { get; set; }
		public string ProjectFileName { get; set; }
		public string OptionName { get; set; }

		/// <summary>Starts ExcelDiff.exe (under mono when running on Mono) with /project file [/option name].</summary>
		public void Exec(bool waitForExit)
		{
			string exe = Path.Combine(Reg.GetPath(), "ExcelDiff.exe");
			string args = string.Format("/{0} \"{1}\"", this.ProcessType.ToString().ToLowerInvariant(), this.ProjectFileName);
			if (!string.IsNullOrEmpty(this.OptionName))
			{
				args += string.Format(" /option \"{0}\"", this.OptionName);
			}
			var process = Type.GetType("Mono.Runtime") != null
				? Process.Start("mono", string.Format("\"{0}\" {1}", exe, args))
				: Process.Start(exe, args);
			if (waitForExit)
			{
				process.WaitForExit();
			}
		}
	}
}

namespace ExcelDiffCmn.Enums
{
	public enum LicTypes { None, ExcelDiffServerEnterprise, ExcelDiffServerEnterprise_OnlyServer }

	public enum ProcessType { Project }

	/// <summary>Book: the area is the sheet named AreaName (the only kind this stand-in compares).</summary>
	public enum AreaType { Book }
}

namespace ExcelDiffCmn.Models
{
	/// <summary>A comparison option.</summary>
	public class OptionItemModel
	{
		public string Name { get; set; }
		public bool IgnoreCase { get; set; }
	}
}

namespace ExcelDiffCmn.Extentions
{
	public static class ArrayExtentions
	{
		/// <summary>Number of rows at the top of an Excel value array whose cells are all empty.</summary>
		public static int GetBlankTopRow(this object[,] values)
		{
			int count = 0;
			for (int r = values.GetLowerBound(0); r <= values.GetUpperBound(0); r++, count++)
			{
				for (int c = values.GetLowerBound(1); c <= values.GetUpperBound(1); c++)
				{
					if (values[r, c] != null && !"".Equals(values[r, c]))
					{
						return count;
					}
				}
			}
			return count;
		}
	}
}

namespace ExcelDiffCmn.Properties
{
	public static class Resources
	{
		public static string url_Homepage
		{
			get { return "http://www.example.com/exceldiff/"; }
		}
	}
}
