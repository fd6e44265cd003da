/*
 * Drives the merge, re-diff, ExcelDiff launch, move-to-original and about commands through ribbon
 * clicks on the shared Host. It checks the sheets, files and Excel instances those commands leave.
 * Each test opens a result book comparing two sample originals and registers answers for the
 * licence dialog or message box before the click that shows them. In finally it quits every Excel
 * but the host's and closes the book. Merge finds the Excel a merge started as the one instance
 * added during the click, and Text flattens a sheet into comma-separated lines so a whole sheet
 * compares as one string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExcelDiffTool.View;
using ExcelDiffTool.Views;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelDiffTool.Tests
{
    public class DialogTests
    {
        private readonly Host host = Host.Instance;

        /// <summary>Sets a range of the Items sheet of an original file, saved, in an Excel of its own.</summary>
        private static void Edit(string file, string address, object value)
        {
            // A separate Excel writes straight to the file on disk, away from the workbooks the
            // host has open; Close(true) saves before that Excel quits.
            var app = new Excel.Application();
            var book = app.Workbooks.Open(file);
            ((Excel._Worksheet)book.Worksheets["Items"]).Range[address].Value = value;
            book.Close(true);
            app.Quit();
        }

        /// <summary>A sheet's used values, a line per row.</summary>
        private static string Text(Excel.Workbook book, string sheet)
        {
            var ws = (Excel._Worksheet)book.Worksheets[sheet];
            // The range runs from A1 to the last used cell, and its Value is a 1-based
            // two-dimensional array, hence the indexes from 1. An empty cell comes out null, which
            // string.Join writes as nothing, so a row lacking its last cell ends in a comma, as in
            // "6,Fig,90,".
            object[,] v = ws.Range[ws.Cells[1, 1], ws.Cells.SpecialCells(Excel.XlCellType.xlCellTypeLastCell)].Value;
            return string.Join("\n", Enumerable.Range(1, v.GetLength(0)).Select(r => string.Join(",", Enumerable.Range(1, v.GetLength(1)).Select(c => v[r, c]))));
        }

        /// <summary>Clicks a merge button, answering the licence dialog and a warning with OK; returns the new Excel it leaves.</summary>
        private Excel.Application Merge(string button, Action<string> warning = null)
        {
            var before = Excel.Application.Instances.ToList();
            host.Answer<LicenseDialog>(f => f.DialogResult = DialogResult.OK);
            if (warning != null)
                host.AnswerMessageBox((f, text) => { warning(text); f.DialogResult = DialogResult.OK; });
            host.Click(button);
            // Null when the click opened no Excel, as when the merge stops at a warning. More than
            // one new instance makes SingleOrDefault throw.
            return Excel.Application.Instances.Except(before).SingleOrDefault();
        }

        private void QuitOthers()
        {
            foreach (var app in Excel.Application.Instances.Where(a => a != host.Excel).ToList())
                host.Run(() => app.Quit());
        }

        [Fact]
        public void MergeSheetWritesTheCopiesIntoTheOriginal()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            string book1 = Path.Combine(Path.GetDirectoryName(book.FullName), "Book1.xlsx");
            try {
                // Banana's price, the inserted row and the added column go up into Book1.
                foreach (var cell in new[] { "D18", "B20", "E14" }) {
                    host.Select(cell);
                    host.Click("btnCopyUp");
                }
                // Cancelling the licence dialog gives up the merge: no Excel is started, so the
                // instance count is unchanged.
                int excels = Excel.Application.Instances.Count;
                host.Answer<LicenseDialog>(f => f.DialogResult = DialogResult.Cancel);
                host.Click("btnSaveSheet");
                Assert.Equal(excels, Excel.Application.Instances.Count);

                // With Book1 open in the host's own Excel the merge is refused. Merge gets no new
                // Excel, and the warning names Book1's path.
                var open = host.Run(() => host.Excel.Workbooks.Open(book1));
                host.Run(() => book.Activate());
                string message = null;
                Assert.Null(Merge("btnSaveSheet", text => message = text));
                Assert.Contains(book1, message);
                host.Close(open);

                // With Book1 closed the merge goes through, leaving one visible Excel that holds
                // only Book1.
                var merged = Merge("btnSaveSheet");
                Assert.True(merged.Visible);
                Assert.Equal(new[] { book1 }, merged.Workbooks.Cast<Excel.Workbook>().Select(b => b.FullName));
                // Worked: D18 gives Banana Book2's 180 in place of Book1's 150, B20 puts
                // Elderberry (ID 5) after Banana, and E14 adds the Stock column with its values.
                Assert.Equal("ID,Name,Price,Stock\n1,Apple,100,12\n2,Banana,180,30\n5,Elderberry,250,8\n3,Cherry,300,5\n4,Durian,500,2",
                    Text(merged.ActiveWorkbook, "Items"));
            } finally {
                QuitOthers();
                host.Close(book);
            }
        }

        [Fact]
        public void MergeBookWritesEverySheetAndWarnsOfSeveralFiles()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            try {
                // Items: Book2 loses the inserted row, its only mark (a deletion). Notes: Book1 takes Suzuki.
                host.Select("B19");
                host.Click("btnCopyDown");
                host.Run(() => ((Excel._Worksheet)book.Worksheets["Notes"]).Activate());
                host.Select("C14");
                host.Click("btnCopyUp");
                string message = null;
                // Writing to two originals shows msgSaveMultiFile as the warning, answered with
                // OK.
                var merged = Merge("btnSaveBook", text => message = text);
                Assert.Equal(Properties.Resources.msgSaveMultiFile, message);
                Assert.True(merged.Visible);
                var books = merged.Workbooks.Cast<Excel.Workbook>().ToDictionary(b => b.Name);
                Assert.Equal(new[] { "Book1.xlsx", "Book2.xlsx" }, books.Keys.OrderBy(a => a));
                // Book2's Items keeps its four rows without Elderberry's, while Book1's Notes now
                // begins with the value copied up from C14.
                Assert.Equal("ID,Name,Price,Stock\n1,Apple,100,12\n2,Banana,180,30\n3,Cherry,300,5\n4,Durian,500,2", Text(books["Book2.xlsx"], "Items"));
                Assert.StartsWith("Checked by,Suzuki\n", Text(books["Book1.xlsx"], "Notes"));
            } finally {
                QuitOthers();
                host.Close(book);
            }
        }

        [Fact]
        public void MergeDeletesARowBeforeItInsertsOneInItsPlace()
        {
            // Book2's Items: Banana and Cherry are replaced by Kiwi, so Cherry (Book1 only) is followed by Kiwi (Book2 only).
            var book = host.OpenResult(dir => Edit(Path.Combine(dir, "Book2.xlsx"), "A1:D6", new object[,] { { "ID", "Name", "Price", null },
                { 1, "Apple", 100, null }, { 9, "Kiwi", 70, null }, { 4, "Durian", 500, null }, { null, null, null, null }, { null, null, null, null } }), "Book1.xlsx", "Book2.xlsx");
            try {
                foreach (var cell in new[] { "B20", "B22" }) {
                    host.Select(cell);
                    host.Click("btnCopyUp");
                }
                var merged = Merge("btnSaveSheet");
                // Cherry's row goes and Kiwi takes its place between Banana and Durian, while
                // Banana, unmarked, stays.
                Assert.Equal("ID,Name,Price\n1,Apple,100\n2,Banana,150\n9,Kiwi,70\n4,Durian,500", Text(merged.ActiveWorkbook, "Items"));
            } finally {
                QuitOthers();
                host.Close(book);
            }
        }

        [Fact]
        public void MergeGivesTheSameFileWhateverTheOrderOfTheCopies()
        {
            // Book2 loses the inserted row and its Stock column, marked in either order.
            foreach (var cells in new[] { new[] { "B19", "E13" }, new[] { "E13", "B19" } }) {
                var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
                try {
                    foreach (var cell in cells) {
                        host.Select(cell);
                        host.Click("btnCopyDownBlock");
                    }
                    // Book2's Items with Elderberry's row and the Stock column gone, and Banana
                    // keeping its 180.
                    var merged = Merge("btnSaveSheet");
                    Assert.Equal("ID,Name,Price\n1,Apple,100\n2,Banana,180\n3,Cherry,300\n4,Durian,500", Text(merged.ActiveWorkbook, "Items"));
                } finally {
                    QuitOthers();
                    host.Close(book);
                }
            }
        }

        [Fact]
        public void MergeLeavesOutTheMissingCellsOfAMarkedRowOrColumn()
        {
            // Book3's Fig row lacks Stock (E25) and Book2 lacks Fig (E26): Fig is deleted, Stock is inserted.
            // Book1 takes Elderberry's row only: Book2's Stock, which Book1 lacks, stays out.
            foreach (var (first, cell, expected) in new[] {
                ("Book3.xlsx", "B26", "ID,Name,Price\n1,Apple,120\n2,Banana,150\n3,Cherry,300\n4,Durian,500"),
                ("Book3.xlsx", "E14", "ID,Name,Price,Stock\n1,Apple,120,12\n2,Banana,150,30\n3,Cherry,300,5\n4,Durian,500,2\n6,Fig,90,"),
                ("Book1.xlsx", "B20", "ID,Name,Price\n1,Apple,100\n2,Banana,150\n5,Elderberry,250\n3,Cherry,300\n4,Durian,500") }) {
                var book = host.OpenResult(first, "Book2.xlsx");
                try {
                    host.Select(cell);
                    host.Click("btnCopyUpBlock");
                    var merged = Merge("btnSaveSheet");
                    // In the E14 case, Stock comes in from Book2, and Fig, a Book3 row that Book2
                    // lacks, gets an empty Stock, so its line ends with a comma.
                    Assert.Equal(expected, Text(merged.ActiveWorkbook, "Items"));
                } finally {
                    QuitOthers();
                    host.Close(book);
                }
            }
        }

        [Fact]
        public void ReDiffComparesTheSheetAgainInPlace()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            try {
                host.Select("D17");
                host.Click("btnCopyDown");
                // D17 copied down set D18 to 150. Re-diffing with the licence cancelled leaves the
                // sheet as it is, so D18 still shows 150.
                host.Answer<LicenseDialog>(f => f.DialogResult = DialogResult.Cancel);
                host.Click("btnDiff");
                Assert.Equal(150.0, host.Cell("D18").Value);

                // Row 3 of Items is Banana and column C its Price, so Book2's Banana now costs 200
                // on disk.
                Edit(Path.Combine(Path.GetDirectoryName(book.FullName), "Book2.xlsx"), "C3", 200);
                var notes = book.Worksheets["Notes"];
                host.Answer<LicenseDialog>(f => f.DialogResult = DialogResult.OK);
                host.Click("btnDiff");
                // With the licence accepted the sheet is compared again from the files. D18 shows
                // the new 200, Items stays first, the Notes object is the same and undo is off.
                Assert.Equal(200.0, host.Cell("D18").Value);
                Assert.Equal("Items", ((Excel._Worksheet)book.Worksheets[1]).Name);
                Assert.Same(notes, book.Worksheets["Notes"]);
                Assert.False(host.Control("btnUndo").Enabled);
            } finally {
                host.Close(book);
            }
        }

        [Fact]
        public void ExcelDiffStartsExcelDiffExeWithTheProject()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExcelDiff.exe");
            try {
                host.Click("btnExcelDiff");
                // Started on a pool thread: found by its command line, then ended.
                string[] args = null;
                // Polls up to 100 times, 100 ms apart, about ten seconds in all.
                for (int i = 0; i < 100 && args == null; i++, System.Threading.Thread.Sleep(100)) {
                    foreach (var p in Process.GetProcesses()) {
                        string[] a;
                        // On Linux, /proc/<pid>/cmdline holds the arguments separated by NUL;
                        // processes that end or can't be read are skipped.
                        try { a = File.ReadAllText("/proc/" + p.Id + "/cmdline").Split('\0'); } catch (Exception) { continue; }
                        // The exe comes second, after the program running it, then /project and
                        // the project file. A length over 5 makes sure the /option pair at 4 and 5
                        // exists.
                        if (a.Length > 5 && a[1] == exe && a[2] == "/project") {
                            p.Kill();
                            args = a;
                        }
                    }
                }
                Assert.NotNull(args);
                Assert.Equal(new[] { "/option", "Default" }, args.Skip(4).Take(2));
                // The project file is read, then deleted. It lists the three sheets, and page 0's
                // file 1 is Book2 beside the result book.
                var project = ExcelDiff.Models.ProjectModel.Read(args[3]);
                File.Delete(args[3]);
                Assert.Equal(new[] { "Items", "Notes", "Suppliers" }, project.Pages.Select(p => p.PageName));
                Assert.Equal(Path.Combine(Path.GetDirectoryName(book.FullName), "Book2.xlsx"), project.Pages[0].GetProjectPageFile(1).FileName);
            } finally {
                host.Close(book);
            }
            // Without ExcelDiff.exe in its folder, neither comparison button is offered.
            File.Move(exe, exe + ".off");
            try {
                book = host.Run(() => host.Excel.Workbooks.Open(book.FullName));
                Assert.False(host.Control("btnExcelDiff").Enabled);
                Assert.False(host.Control("btnDiff").Enabled);
            } finally {
                File.Move(exe + ".off", exe);
                host.Close(book);
            }
        }

        [Fact]
        public void MoveOrgOpensTheOriginalAtTheActiveCell()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            try {
                host.Select("B19");
                // At B19 there is no original cell to go to: btnMoveOrg is off and its tip ends
                // with superTipDel.
                Assert.False(host.Control("btnMoveOrg").Enabled);
                Assert.EndsWith(Properties.Resources.superTipDel, host.Control("btnMoveOrg").SuperTip);
                host.Select("D18");
                // D18 is Book2's Banana price, so a new visible Excel opens Book2 on Items at
                // $C$3: row 3 is Banana and column C is Price.
                host.Click("btnMoveOrg");
                var org = Excel.Application.Instances.Single(a => a != host.Excel);
                Assert.True(org.Visible);
                Assert.Equal(Path.Combine(Path.GetDirectoryName(book.FullName), "Book2.xlsx"), org.ActiveWorkbook.FullName);
                Assert.Equal("Items", ((Excel._Worksheet)org.ActiveSheet).Name);
                Assert.Equal("$C$3", org.ActiveCell.get_Address());
            } finally {
                QuitOthers();
                host.Close(book);
            }
        }

        [Fact]
        public void AboutShowsProductVersionAndCopyright()
        {
            string text = null;
            // The labels are read, joined with |, while the dialog is still open, before OK closes
            // it.
            host.Answer<AboutBoxDialog>(f => { text = string.Join("|", f.Controls.OfType<Label>().Select(c => c.Text)); f.DialogResult = DialogResult.OK; });
            host.Click("btnAbout");
            Assert.Equal("ExcelDiffTool|Version " + typeof(ThisAddIn).Assembly.GetName().Version + "|Copyright ©  ExcelDiffTool", text);
        }
    }
}
