/*
 * Blanks out text but keeps its width: each line becomes as many spaces as its Shift_JIS byte
 * count, so "aあ" becomes three spaces, and line breaks are kept.
 */
using System;
using System.Linq;
using System.Text;

namespace ExcelDiffTool.Extentions
{
	public static class StringExtentions
	{
		static Encoding sjisEnc = Encoding.GetEncoding("Shift_JIS");

		public static string ToSpace(this string target)
		{
			var lines = target.Split('\n').Select(a => new string(' ', sjisEnc.GetByteCount(a))).ToArray();
			if (lines.Count() > 1)
				return string.Join("\n", lines);
			return lines[0];
		}
	}
}
