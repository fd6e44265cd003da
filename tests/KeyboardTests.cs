/*
 * Drives the add-in with real key presses sent by the xdotool command to whichever window has
 * focus, then polls the shared host until the expected effect shows or a timeout fails the test.
 * The test first binds a compared book, focuses the diff pane's window and checks navigation,
 * copying, undo and hiding a file. It then turns the add-in off, sends the same key to a probe
 * form on the add-in's thread and checks that the active cell stays put. The finally block undoes
 * each change it made.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ExcelDiffTool.Properties;
using ExcelDiffTool.Views;
using Xunit;

namespace ExcelDiffTool.Tests
{
    public class KeyboardTests
    {
        private readonly Host host = Host.Instance;

        private static void Xdotool(string args)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false })) {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        /// <summary>A user's key press in the focused window: "alt shift Down" holds the keys down in order and lets go in reverse.</summary>
        private static void Press(string keys)
        {
            var k = keys.Split(' ');
            // For "alt Down" the arguments are "keydown alt keydown Down keyup Down keyup alt".
            Xdotool(string.Join(" ", k.Select(x => "keydown " + x).Concat(Enumerable.Reverse(k).Select(x => "keyup " + x))));
        }

        /// <summary>Waits up to 10 s until done (run on the host's thread) holds.</summary>
        private void Until(Func<bool> done, string what)
        {
            var end = DateTime.Now.AddSeconds(10);
            // Each check goes through Run, so it also fails on any unexpected dialog.
            while (!host.Run(done)) {
                Assert.True(DateTime.Now < end, what);
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void ShortcutsActOnKeysInTheAddInsWindowsOnlyWhileABookIsBound()
        {
            bool saved = Settings.Default.panelDiff;
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            Form probe = null;
            try {
                host.Click("btnPaneDiff");
                var pane = host.Pane<DiffPane>();
                // Keys go to the focused window, so the pane's form must have focus for the add-in
                // to see them.
                Xdotool("windowfocus " + host.Run(() => pane.FindForm().Handle));
                host.Select("D17");
                Press("alt Down");
                Until(() => host.Excel.ActiveCell.get_Address() == "$D$19", "Alt+Down goes to the next difference below");
                host.Select("D17");
                Press("alt shift Down");
                // After the copy D18 holds D17's 150; the undo brings back its 180.
                Until(() => Equals(host.Cell("D18").Value, 150.0), "Alt+Shift+Down copies D17 down");
                Press("ctrl z");
                Until(() => Equals(host.Cell("D18").Value, 180.0), "Ctrl+Z undoes the copy");
                Press("alt 2");
                Until(() => !host.Ribbon.btnFile2.Checked && host.Cell("A18").EntireRow.Hidden, "Alt+2 hides file 2");
                Press("alt 2");
                Until(() => host.Ribbon.btnFile2.Checked && !host.Cell("A18").EntireRow.Hidden, "Alt+2 shows file 2");
                host.Click("btnPaneDiff");

                // Unbound, the keys reach the add-in's thread (a window of it sees the last key go up) and nothing acts.
                host.Click("btnEnable");
                // Saved so the unbound Alt+Down can be shown not to move the selection.
                var active = host.ActiveCell;
                Keys up = Keys.None;
                probe = host.Run(() => {
                    var f = new Form() { KeyPreview = true };
                    f.KeyUp += (s, e) => up = e.KeyCode;
                    f.Show();
                    return f;
                });
                Xdotool("windowfocus " + host.Run(() => probe.Handle));
                Press("alt Down");
                // Keys.Menu is Alt, the last key released, so the whole press has arrived before
                // the active cell is compared.
                Until(() => up == Keys.Menu, "the keys reach the window");
                Assert.Equal(active, host.ActiveCell);
            } finally {
                if (probe != null) host.Run(() => probe.Dispose());
                // Re-enables the add-in only if the test left it off, so later tests find it
                // bound.
                if (!host.Ribbon.btnEnable.Checked) host.Click("btnEnable");
                host.Close(book);
                Settings.Default.panelDiff = saved;
            }
        }
    }
}
