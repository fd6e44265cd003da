/*
 * A workbook counts as a result only when sheet ExcelDiff_msg holds the marker in A1 and a version
 * of at least 5.2 in B1, and some worksheet passes its own IsResult check. Any exception, such as
 * a missing sheet or an unparsable version, gives false.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelDiffTool.Extentions
{
	static class WorkbookExtentions
	{
		public static bool IsResult(this Workbook book)
		{
			try
			{
				var range = (book.Worksheets["ExcelDiff_msg"] as Worksheet).Cells[1, 1] as Range;
				if (range.Value == "CONST_VERSION")
				{
					if (new Version(range.Offset[0, 1].Value) >= new Version(5, 2, 0, 0))
					{
						return (book.Worksheets as System.Collections.IEnumerable).Cast<_Worksheet>().Any(a => a.IsResult());
					}
				}
			}
			catch(Exception) { }
			return false;
		}
	}
}
