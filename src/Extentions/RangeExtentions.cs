/*
 * Extension helpers over Excel interop ranges that read and write cell values as 1-based object[,]
 * arrays, size a range from its corner cell, read interior colours, and select or copy-paste
 * across workbooks. GetObjectValue stacks a multi-area range's areas top to bottom, and
 * SetObjectValue splits such an array back across the areas in the same order.
 */
using ExcelDiffTool.Models;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelDiffTool.Extentions
{
	public static class RangeExtentions
	{

		public static System.Drawing.Color GetInteriorColor(this Range myRange)
		{
			// A range whose cells differ reads DBNull: no one colour, so Color.Empty.
			return myRange.Interior.Color is double c ? System.Drawing.ColorTranslator.FromWin32((int)c) : System.Drawing.Color.Empty;
		}
		public static bool IsColor(this Range myRange, System.Drawing.Color color)
		{
			// A range whose cells differ reads DBNull, which is no colour.
			return myRange.Interior.Color is double c && c == color.ToExcelRGB();
		}
		public static Range Except2(this Range source, params Range[] target)
		{
			return source.Application.Except2(source, target);
		}
		/// <summary>
		/// For a multi-area range, count walks setValue as one row-major sequence from its first
		/// element, and each area takes as many elements as it has cells. For example, areas of 2x3
		/// and 1x3 take elements 1 to 6, then 7 to 9, so setValue should be shaped as
		/// GetObjectValue returns it.
		/// </summary>
		public static void SetObjectValue(this Range myRange, object[,] setValue)
		{
			if (myRange.Areas.Count > 1)
			{
				int count = 1;
				foreach (Range target in myRange.Areas)
				{
					var getValue = target.GetObjectValue();
					var dimension1 = new[] { getValue.GetLength(0), getValue.GetLength(1) };
					var dimension2 = new[] { 1, 1 };
					// Lower bounds of 1 match the array indexing Excel uses.
					var setValue2 = (object[,])Array.CreateInstance(typeof(object), dimension1, dimension2);

					Array.Copy(setValue, count, setValue2, 1, getValue.GetLength(0) * getValue.GetLength(1));
					target.Value = setValue2;
					count += getValue.GetLength(0) * getValue.GetLength(1);
				}
			}
			else
			{
				myRange.Value = setValue;
			}
		}

		public static object[,] GetObjectValue(this Range myRange)
		{
			if (myRange == null)
				return null;

			if (myRange.Areas.Count > 1)
			{
				object[,] result = null;
				foreach (Range target in myRange.Areas)
				{
					var value = target.GetObjectValue();

					if (result == null)
					{
						result = value;
					}
					else
					{
						// Each further area's rows go below the rows gathered so far, and the
						// column count is kept from the first area.
						var dimension1 = new[] { result.GetLength(0) + value.GetLength(0), result.GetLength(1) };
						var dimension2 = new[] { 1, 1 };
						var newResult = (object[,])Array.CreateInstance(typeof(object), dimension1, dimension2);
						for (int i = 1; i <= result.GetLength(0); i++)
							for (int j = 1; j <= result.GetLength(1); j++)
								newResult[i, j] = result[i, j];
						for (int i = 1; i <= value.GetLength(0); i++)
							for (int j = 1; j <= value.GetLength(1); j++)
								newResult[i + result.GetLength(0), j] = value[i, j];
						result = newResult;
					}
				}
				return result;
			}
			else
			{
				object currentValue = myRange.Value;
				if (currentValue is object[,])
				{
					return currentValue as object[,];
				}
				else
				{
					// A single cell's Value is a scalar, so it is wrapped in a 1x1, 1-based array
					// to give callers one shape.
					var dimension1 = new[] { 1, 1 };
					var dimension2 = new[] { 1, 1 };
					var result = (object[,])Array.CreateInstance(typeof(object), dimension1, dimension2);
					result[1, 1] = currentValue;
					return result;
				}
			}
		}
		public static Range Expand(this Range target, Range toRangeOrg)
		{
			Worksheet ws = target.Worksheet;
			// Offsetting by size minus one reaches the far corner, so the result starts at
			// target's top-left and has toRangeOrg's size.
			Range to = target.Offset[toRangeOrg.Rows.Count - 1, toRangeOrg.Columns.Count - 1];
			return ws.Range[target, to];
		}

		public static Range Expand(this Range target, IEnumerable<ResultCell> items)
		{
			Worksheet ws = target.Worksheet;
			// Size comes from distinct row and column numbers: items at rows 5, 5, 6 and columns
			// 2, 3 give a 2x2 range.
			var rows = items.Select(a => a.Row).Distinct().Count();
			var cols = items.Select(a => a.Column).Distinct().Count();
			Range to = target.Offset[rows - 1, cols - 1];
			return ws.Range[target, to];
		}

		public static int GetFileIndex(this Range target, bool threeWay)
		{
			// Row 2, for example, gives 0 when threeWay and 1 otherwise.
			return (target.Row + 1) % (threeWay ? 3 : 2);
		}
		public static void CopyPaste(this Range source, Range destination)
		{
			source.Copy(Type.Missing);
			var ws = destination.Worksheet;
			// Worksheet.Paste pastes at the current selection, so destination must be selected
			// first.
			destination.Select2();
			ws.Paste(Type.Missing, Type.Missing);
		}
		public static void Select2(this Range target)
		{
			var sheet = target.Worksheet;
			var wbook = (sheet.Parent as Workbook);
			// Range.Select needs its sheet to be active, so the workbook and then the sheet are
			// activated first.
			wbook.Activate();
			sheet.Activate();
			target.Select();
		}
	}
}
