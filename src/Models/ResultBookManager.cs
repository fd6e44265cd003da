/*
 * Keeps one ResultBook per workbook name under a lock, creating it the first time a result
 * workbook is requested.
 */
using ExcelDiffTool.Extentions;
using ExcelDiffTool.Views;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace ExcelDiffTool.Models
{
	public class ResultBookManager
	{

		private object lockObj = new object();
		private Dictionary<string, ResultBook> resultBooks = new Dictionary<string, ResultBook>();

		public ResultBook GetResultBook(Workbook book)
		{
			lock (lockObj)
			{
				if (!book.IsResult())
				{
					// Non-result workbooks get null and are never cached.
					return null;
				}

				string name = book.Name;
				if (resultBooks.ContainsKey(name) == false)
				{
					resultBooks.Add(name, new ResultBook(book));
				}
				return resultBooks[name];
			}
		}

		public void Remove(string bookName)
		{
			lock (lockObj)
			{
				if (resultBooks.ContainsKey(bookName))
				{
					// Disposing first saves the book's settings before it is dropped.
					resultBooks[bookName].Dispose();
					resultBooks.Remove(bookName);
				}
			}
		}

	}
}
