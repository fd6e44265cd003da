// Stand-in for the comparison program ExcelDiff.exe: entry point.
using System;
using System.Linq;
using System.Windows.Forms;
using ExcelDiff.Models;
using ExcelDiff.Views;

namespace ExcelDiff
{
	internal static class Program
	{
		/// <summary>
		/// /project file [/option name]: opens the project in ProjectForm.
		/// file1 file2 [file3] /out result.xlsx: compares the sheets of the same name and writes the result workbook.
		/// </summary>
		[STAThread]
		private static int Main(string[] args)
		{
			int option = Array.IndexOf(args, "/option");
			int output = Array.IndexOf(args, "/out");
			var options = OptionListModel.GetInstance();
			if (option >= 0)
			{
				options.CurrentItem = options.List.FirstOrDefault(a => a.Name == args[option + 1]) ?? options.CurrentItem;
			}
			if (args.Length >= 2 && args[0] == "/project")
			{
				Application.EnableVisualStyles();
				Application.Run(new ProjectForm { Model = ProjectModel.Read(args[1]) });
				return 0;
			}
			if (output >= 2 && output <= 3 && output + 1 < args.Length)
			{
				Comparer.Write(Comparer.GetPages(args.Take(output).ToArray()), options.CurrentItem, args[output + 1]);
				return 0;
			}
			Console.Error.WriteLine("usage: ExcelDiff.exe /project <file> [/option <name>]\n       ExcelDiff.exe <file1.xlsx> <file2.xlsx> [<file3.xlsx>] /out <result.xlsx>");
			return 1;
		}
	}
}
