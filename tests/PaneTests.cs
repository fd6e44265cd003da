using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ExcelDiffTool.Properties;
using ExcelDiffTool.Views;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelDiffTool.Tests
{
    public class PaneTests
    {
        private readonly Host host = Host.Instance;

        // The result area of "Items" (Book1 against Book2) is B13:E24: 4 columns, 12 rows.
        private static Point At(Control c, float column, float row) => new Point((int)(column / 4 * c.ClientSize.Width), (int)(row / 12 * c.ClientSize.Height));

        /// <summary>A user's left button on the pane: "Down", "Move" or "Up" at p.</summary>
        private void Mouse(Control c, string what, Point p) => host.Run(() => c.GetType().GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0) }));

        private int Pixel(Control c, Point p) => host.Run(() => {
            using (var b = new Bitmap(c.Width, c.Height)) {
                c.DrawToBitmap(b, new Rectangle(Point.Empty, c.Size));
                return b.GetPixel(p.X, p.Y).ToArgb();
            }
        });

        private static T[] All<T>(Control c) => c.Controls.Cast<Control>().SelectMany(x => (x is T t ? new[] { t } : new T[0]).Concat(All<T>(x))).ToArray();

        /// <summary>The box's text with each character not in colour c as '.', read from its RTF (Mono's SelectionColor
        /// reports the run left of a boundary).</summary>
        private static string Marked(RichTextBox b, int c)
        {
            var rtf = b.Rtf;
            var table = Regex.Match(rtf, @"\\colortbl ?([^}]*)}").Groups[1].Value.Split(';').Select(e => Regex.Match(e, @"\\red(\d+)\\green(\d+)\\blue(\d+)"))
                .Select(m => m.Success ? Color.FromArgb(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value)).ToArgb() : 0).ToArray();
            int colour = 0;
            var text = "";
            foreach (Match m in Regex.Matches(rtf.Substring(rtf.IndexOf(@"\pard")), @"\\cf(\d+) ?|\\[a-z]+-?\d* ?|([^\\{}\r\n])")) {
                if (m.Groups[1].Success) colour = table[int.Parse(m.Groups[1].Value)];
                else if (m.Groups[2].Success) text += colour == c ? m.Value : ".";
            }
            return text;
        }

        private int Colour(dynamic legend) => host.Run(() => ColorTranslator.FromOle((int)(double)legend).ToArgb());

        [Fact]
        public void LocationPaneDrawsTheDifferencesAndTheViewAndMovesTheView()
        {
            bool saved = Settings.Default.panelLocation;
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            try {
                host.Click("btnPaneLocation");
                var pane = host.Pane<ContentScaleControlPanel>();
                Assert.NotNull(pane);
                // D17: file 1's changed price in its change colour; B15 agrees.
                var d17 = At(pane, 2.5f, 4.5f);
                Assert.Equal(Colour(host.Cell("C2").Interior.Color), Pixel(pane, d17));
                Assert.Equal(Color.White.ToArgb(), Pixel(pane, At(pane, 0.5f, 2.5f)));

                // Scrolled to row 50, the view shows rows 21..24 of the result.
                host.Select("F50");
                var region = host.Run(() => pane.GetRegion());
                Assert.Equal("0 0.667 1 0.333", System.FormattableString.Invariant($"{region.X:0.###} {region.Y:0.###} {region.Width:0.###} {region.Height:0.###}"));
                Assert.Equal(Color.Red.ToArgb(), Pixel(pane, At(pane, 2, 8)));

                // Dragging the rectangle up by half the pane scrolls the view to row 15.
                Mouse(pane, "Down", At(pane, 2, 10));
                Mouse(pane, "Move", At(pane, 2, 4));
                Mouse(pane, "Up", At(pane, 2, 4));
                Assert.Equal("$B$15", host.ActiveCell);
                Assert.Equal(15, host.Run(() => host.Excel.ActiveWindow.VisibleRange.Row));

                // A click goes to the cell under it.
                Mouse(pane, "Down", d17);
                Mouse(pane, "Up", d17);
                Assert.Equal("$D$17", host.ActiveCell);

                // Pasting an agreeing cell over D17 is an edit: the image is drawn again.
                host.Run(() => { host.Cell("B15").Copy(); ((Excel._Worksheet)host.Excel.ActiveSheet).Paste(host.Cell("D17")); });
                Assert.Equal(Color.White.ToArgb(), Pixel(pane, d17));

                host.Click("btnPaneLocation");
                Assert.Null(host.Pane<ContentScaleControlPanel>());
                host.Click("btnPaneLocation");
                host.Close(book);
                book = null;
                Assert.True(Settings.Default.panelLocation);
                Assert.Null(host.Pane<ContentScaleControlPanel>());
            } finally {
                if (book != null) host.Close(book);
                Settings.Default.panelLocation = saved;
            }
        }

        [Fact]
        public void DiffPaneMarksTheDifferingCharactersOfTheBlockAndWalksTheDifferences()
        {
            bool saved = Settings.Default.panelDiff;
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            try {
                host.Click("btnPaneDiff");
                var pane = host.Pane<DiffPane>();
                Assert.NotNull(pane);
                var boxes = All<RichTextBox>(pane);
                var buttons = All<Button>(pane);
                // D18: file 2's price 180 against file 1's 150; each file's change font colour marks its own digit.
                host.Select("D18");
                var colours = new[] { Colour(host.Cell("C3").Font.Color), Colour(host.Cell("C7").Font.Color) };
                Assert.Equal(new[] { ".5.", ".8." }, host.Run(() => boxes.Take(2).Select((b, i) => Marked(b, colours[i])).ToArray()));
                Assert.False(host.Run(() => boxes[2].Visible));

                host.Run(() => buttons[1].PerformClick());
                Assert.Equal("$E$18", host.ActiveCell);
                host.Run(() => buttons[0].PerformClick());
                Assert.Equal("$D$18", host.ActiveCell);

                host.Click("btnPaneDiff");
                Assert.Null(host.Pane<DiffPane>());
                host.Click("btnPaneDiff");
                host.Close(book);
                book = null;
                Assert.True(Settings.Default.panelDiff);
                Assert.Null(host.Pane<DiffPane>());
            } finally {
                if (book != null) host.Close(book);
                Settings.Default.panelDiff = saved;
            }
        }
    }
}
