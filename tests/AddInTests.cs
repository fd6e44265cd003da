/*
 * Checks, through the shared Host fixture, how a diff result book is bound: opening one binds the
 * ribbon to it and activates the add-in's tab, and switching sheets keeps the binding. btnEnable
 * drops and restores the binding, and the choice is saved when the book closes.
 */
using System.Linq;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelDiffTool.Tests
{
    public class AddInTests
    {
        private readonly Host host = Host.Instance;

        [Fact]
        public void OpeningAResultBindsTheRibbonAndEnableTogglesTheBinding()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            Assert.Same(book, host.Ribbon.ResultBook.Book);
            Assert.True(host.Control("btnMoveRight").Enabled);
            Assert.Equal("tabExcelDiff", host.AddIn.ActiveTab.Name);

            // A sheet whose A1 holds a number is no result sheet: going to it and back keeps the binding.
            host.Run(() => { var notes = (Excel._Worksheet)book.Worksheets["Notes"]; notes.Range["A1"].Value = 5.0; notes.Activate(); });
            host.Run(() => ((Excel._Worksheet)book.Worksheets["Items"]).Activate());
            Assert.Same(book, host.Ribbon.ResultBook.Book);
            Assert.True(host.Control("btnMoveRight").Enabled);

            host.Click("btnEnable");
            Assert.Null(host.Ribbon.ResultBook);
            // With the binding dropped, only btnEnable and btnAbout stay enabled among the btn
            // controls, in ribbon order.
            Assert.Equal(new[] { "btnEnable", "btnAbout" }, host.AddIn.Controls.Where(c => c.Enabled && c.Name.StartsWith("btn")).Select(c => c.Name));

            host.Click("btnEnable");
            Assert.Same(book, host.Ribbon.ResultBook.Book);
            // A third click disables again, so closing the book saves false.
            host.Click("btnEnable");

            // Closing the book releases it, which saves the choice.
            host.Close(book);
            Assert.False(Properties.Settings.Default.ExcelDiffEnable);
            // Enabling with no result book open binds nothing and leaves the move buttons off.
            host.Click("btnEnable");
            Assert.Null(host.Ribbon.ResultBook);
            Assert.False(host.Control("btnMoveRight").Enabled);
        }
    }
}
