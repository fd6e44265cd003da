using Microsoft.Office.Interop.Excel;
using System.Linq;

namespace ExcelDiffTool.Extentions
{
	public static class ApplicationExtentions
	{
		/// <summary>
		/// Union of any number of ranges (Excel's Union needs two); null when none is given.
		/// </summary>
		public static Range Union2(this Application excel, params Range[] ranges)
		{
			return ranges.Length == 0 ? null : ranges.Aggregate((a, b) => excel.Union(a, b));
		}

		/// <summary>
		/// Intersection of all the ranges; null when they do not overlap or none is given.
		/// </summary>
		public static Range Intersect2(this Application excel, params Range[] ranges)
		{
			return ranges.Length == 0 ? null : ranges.Aggregate((a, b) => a == null ? null : excel.Intersect(a, b));
		}

		/// <summary>
		/// The cells of source that lie in none of the target ranges, in source order; source itself
		/// when there is nothing to take away, null when nothing is left.
		/// </summary>
		public static Range Except2(this Application excel, Range source, params Range[] target)
		{
			var except = excel.Union2(target);
			if (except == null)
				return source;
			return excel.Union2(source.Cast<Range>().Where(a => excel.Intersect(a, except) == null).ToArray());
		}
	}
}
