using System;
using System.Drawing;
using System.IO;
using System.Linq;
using ExcelDiffTool.Extentions;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using R = ExcelDiffTool.Properties.Resources;

namespace ExcelDiffTool.Tests
{
    /// <summary>
    /// The result sheet's jobs through the ribbon. Book1 vs Book2, "Items": block rows 13/14 .. 23/24, D17/D18 a
    /// changed price, row 19 missing in file 1 (row 20 added in file 2), column E missing in file 1.
    /// </summary>
    public class ResultSheetTests
    {
        private readonly Host host = Host.Instance;

        private string Hidden(int lastRow) => host.Run(() => {
            var ws = (Excel._Worksheet)host.Excel.ActiveSheet;
            return string.Join(" ", Enumerable.Range(1, lastRow).Where(r => (bool)ws.Range["A" + r].EntireRow.Hidden))
                + " | " + string.Concat("BCDE".Where(c => (bool)ws.Range[c + "1"].EntireColumn.Hidden));
        });

        private string[] Clicks(string button, int times) => Enumerable.Range(0, times).Select(_ => { host.Click(button); return host.ActiveCell; }).ToArray();

        private string Values(string address) => host.Run(() => {
            object v = host.Cell(address).Value2;
            return v is object[,] m ? string.Join(",", m.Cast<object>()) : Convert.ToString(v);
        });

        private double Color(string address) => host.Run(() => (double)host.Cell(address).Interior.Color);

        /// <summary>The light colour of a header colour (B/C of a file's row: its add/change colour).</summary>
        private double Light(string header) => ColorTranslator.FromWin32((int)Color(header)).ThinDownColor().ToExcelRGB();

        /// <summary>Enabled (+/-) and SuperTip reason of MoveOrg, CopyUp, CopyDown; the block buttons follow the copy ones.</summary>
        private string Flags()
        {
            Func<string, string> state = b => (host.Control(b).Enabled ? "+" : "-") + host.Control(b).SuperTip.Split(new[] { "\r\n" }, StringSplitOptions.None).Last();
            Assert.Equal(state("btnCopyUp"), state("btnCopyUpBlock"));
            Assert.Equal(state("btnCopyDown"), state("btnCopyDownBlock"));
            return string.Join("|", new[] { "btnMoveOrg", "btnCopyUp", "btnCopyDown" }.Select(state));
        }

        [Fact]
        public void FileButtonsHideUntickedFilesAndTheirMissingColumns_DiffViewKeepsChangedRows_AllViewShowsAll()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            try {
                host.Click("btnFile1");
                Assert.Equal("13 15 17 19 21 23 | ", Hidden(24));
                host.Click("btnFile1");
                host.Click("btnFile2");
                // File 1 alone: its missing row 19 and missing column E go too.
                Assert.Equal("14 16 18 19 20 22 24 | E", Hidden(24));
                host.Click("btnAllView");
                Assert.Equal(" | ", Hidden(24));
                Assert.True(new[] { "btnFile1", "btnFile2", "btnFile3" }.All(b => ((Microsoft.Office.Tools.Ribbon.RibbonToggleButton)host.Control(b)).Checked));

                host.Run(() => ((Excel._Worksheet)book.Worksheets["Notes"]).Activate());
                host.Click("btnDiffView");
                Assert.Equal("15 16 | ", Hidden(16));
                host.Click("btnAllView");
            } finally {
                host.Close(book);
            }
        }

        [Fact]
        public void ThreeWay_ColumnsFollowTheShownFiles_MiddleFileCopiesDownInItsLightColour()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx", "Book3.xlsx");
            try {
                // Files 1 and 3 lack column E; row 32 is file 1's missing row.
                host.Click("btnFile2");
                Assert.Equal("18 21 24 27 30 32 33 | E", Hidden(34));
                host.Click("btnAllView");

                host.Select("D21");
                Assert.Equal("+|+|+", Flags());
                host.Click("btnCopyDown");
                Assert.Equal("100", Values("D22"));
                Assert.Equal(Light("C6"), Color("D22"));
                // Copies go towards one file only: file 3 is now the target.
                Assert.Equal($"+|-{R.superTipDiffFile}|+", Flags());
            } finally {
                host.Close(book);
            }
        }

        [Fact]
        public void MovesGoToTheNeighbouringDifferenceInTheRulesOrderAndStayPastTheLast()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            try {
                host.Select("E14");
                Assert.Equal(new[] { "$E$16", "$D$18", "$E$18", "$B$20" }, Clicks("btnMoveRight", 4));
                host.Select("E22");
                Assert.Equal(new[] { "$E$24", "$E$24" }, Clicks("btnMoveRight", 2));
                // Blocks before, on the user's file row.
                host.Select("D17");
                Assert.Equal(new[] { "$E$15", "$E$13", "$E$13" }, Clicks("btnMoveLeft", 3));
                // Down and up search column by column.
                host.Select("B14");
                Assert.Equal(new[] { "$B$20", "$E$22", "$E$24", "$E$24" }, Clicks("btnMoveDown", 4));
                host.Select("E16");
                Assert.Equal(new[] { "$E$14", "$E$14" }, Clicks("btnMoveUp", 2));
            } finally {
                host.Close(book);
            }
        }

        [Fact]
        public void BlockMovesSkipTheActiveCellsColouredRun()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            try {
                host.Select("D18");
                Assert.Equal(new[] { "$D$20", "$E$22", "$E$22" }, Clicks("btnMoveBlockDown", 3));
                // E13:E24 is one run (file 1 lacks column E): from file 2's E14 nothing follows.
                host.Select("E14");
                Assert.Equal(new[] { "$E$14" }, Clicks("btnMoveBlockDown", 1));
                host.Select("D24");
                Assert.Equal(new[] { "$D$20", "$D$18", "$D$18" }, Clicks("btnMoveBlockUp", 3));
            } finally {
                host.Close(book);
            }
        }

        [Fact]
        public void CopiesWriteTheValuesInTheSourcesLightColour_UndoRedoPutThemBack()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            double grey = Color("B1");
            try {
                host.Select("D18");
                host.Click("btnCopyUp");
                Assert.Equal("180", Values("D17"));
                Assert.Equal(Light("C6"), Color("D17"));
                Assert.True(host.Control("btnSaveSheet").Enabled);

                // File 2's added row goes into file 1's missing row, but not into its missing column E.
                host.Select("B20");
                host.Click("btnCopyUp");
                Assert.Equal("5,Elderberry,250,", Values("B19:E19"));
                Assert.Equal(Light("B6"), Color("B19:D19"));
                Assert.Equal(grey, Color("E19"));
                host.Click("btnUndo");
                Assert.Equal(",,,", Values("B19:E19"));
                Assert.Equal(grey, Color("B19:E19"));
                host.Click("btnRedo");
                Assert.Equal("5,Elderberry,250,", Values("B19:E19"));
                Assert.Equal(Light("B6"), Color("B19:D19"));
                host.Click("btnUndo");

                // Column E into file 1, but not into its missing row 19.
                host.Select("E14");
                host.Click("btnCopyUp");
                Assert.Equal("Stock,Stock,12,12,30,30,,8,5,5,2,2", Values("E13:E24"));
                Assert.Equal(Light("B6"), Color("E13"));
                Assert.Equal(grey, Color("E19"));
                host.Click("btnUndo");
                Assert.Equal(",Stock,,12,,30,,8,,5,,2", Values("E13:E24"));
                Assert.Equal(grey, Color("E13"));

                host.Click("btnUndo");
                Assert.Equal("150", Values("D17"));
                Assert.False(host.Control("btnSaveSheet").Enabled);

                // An edit with the Location pane shown builds the lists anew from the sheet; the undo still takes the copy out.
                host.Click("btnPaneLocation");
                host.Select("D17");
                host.Click("btnCopyDown");
                host.Run(() => { host.Cell("A1").Value = "x"; });
                host.Click("btnUndo");
                Assert.Equal("180", Values("D18"));
                Assert.False(host.Control("btnSaveSheet").Enabled);
                host.Click("btnPaneLocation");
            } finally {
                host.Close(book);
            }
        }

        [Fact]
        public void BlockCopiesTakeTheWholeRunOfAChangedCellARowAndAColumn()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            try {
                host.Select("D17");
                host.Click("btnCopyDownBlock");
                Assert.Equal("150", Values("D18"));
                Assert.Equal(Light("C2"), Color("D18"));
                Assert.True(host.Control("btnSaveSheet").Enabled);
                host.Click("btnUndo");

                host.Select("C20");
                host.Click("btnCopyUpBlock");
                Assert.Equal("5,Elderberry,250,", Values("B19:E19"));
                Assert.Equal(Light("B6"), Color("B19:D19"));
                host.Click("btnUndo");

                host.Select("E16");
                host.Click("btnCopyUpBlock");
                Assert.Equal("Stock,Stock,12,12,30,30,,8,5,5,2,2", Values("E13:E24"));
                Assert.Equal(Light("B6"), Color("E23"));
            } finally {
                host.Close(book);
            }
        }

        [Fact]
        public void CopyAndMoveOrgFlagsTellWhyOnAWhiteCellOutsideAndOnTwoMissingCells()
        {
            // Book3 vs Book2: E25 is in file 1's missing column E, E26 in file 2's missing row 26.
            var book = host.OpenResult("Book3.xlsx", "Book2.xlsx");
            try {
                host.Select("B13");
                Assert.Equal($"+|-{R.superTipNoChange}|-{R.superTipNoChange}", Flags());
                host.Select("A5");
                Assert.Equal($"-{R.superTipOutOfResultRange}|-{R.superTipOutOfResultRange}|-{R.superTipOutOfResultRange}", Flags());
                host.Select("E25");
                Assert.Equal($"-{R.superTipDel}|-|-{R.superTipDelDel}", Flags());
                host.Select("E26");
                Assert.Equal($"-{R.superTipDel}|-{R.superTipDelDel}|-", Flags());
            } finally {
                host.Close(book);
            }

            // A sheet without differences has no coloured-cell lists.
            book = host.OpenResult(dir => File.Copy(Path.Combine(dir, "Book1.xlsx"), Path.Combine(dir, "Book2.xlsx"), true), "Book1.xlsx", "Book2.xlsx");
            try {
                host.Select("B14");
                Assert.Equal($"+|-{R.superTipNoChange}|-{R.superTipNoChange}", Flags());
            } finally {
                host.Close(book);
            }
        }
    }
}
