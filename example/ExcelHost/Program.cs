// The host example: plays Excel's part for the add-in. `mono ExcelHost.exe [workbook.xlsx]` loads ExcelDiffTool.dll
// (beside this program) into one Excel stand-in, opens the workbook, then runs one command per line of standard
// input on the WinForms thread. Each command is echoed as "> command", followed by its output; errors print
// "error: message". See README / DESIGN.md "The host example" for the commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    /// <summary>
    /// Drives the add-in from standard input: Main's reader thread feeds each command through Run
    /// onto the UI thread, and Execute parses it and acts on the shared excel and host set up by
    /// Start.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Set by Start, which Main runs before any command; Execute and the Show methods assume it
        /// is already there.
        /// </summary>
        private static Excel.Application excel;
        /// <summary>
        /// Stays null if Start fails, so Shutdown at the end is skipped.
        /// </summary>
        private static AddInHost host;

        [STAThread]
        private static void Main(string[] args)
        {
            var ui = new Control();
            // Reading Handle creates the window on the main thread, so Invoke from the reader
            // thread works before Application.Run has started.
            var handle = ui.Handle;
            var context = new ApplicationContext();
            // The background flag keeps this thread from holding the process open after the
            // message loop ends.
            var reader = new Thread(() => {
                Run(ui, () => Start(args));
                string line;
                while ((line = Console.ReadLine()) != null) {
                    // Blank lines are neither echoed nor run.
                    if (line.Trim().Length == 0)
                        continue;
                    Console.WriteLine("> " + line);
                    Run(ui, () => Execute(line.Trim()));
                }
                // End of input: the add-in is shut down on the UI thread before the loop is asked
                // to exit.
                Run(ui, () => host?.Shutdown());
                // BeginInvoke, because the UI thread only has to leave Application.Run and nothing
                // waits for that.
                ui.BeginInvoke((Action)context.ExitThread);
            }) { IsBackground = true };
            reader.Start();
            // The main thread only pumps messages; all work arrives through Run.
            System.Windows.Forms.Application.Run(context);
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread and waits until it has gone idle again, as Excel does between a user's actions.</summary>
        private static void Run(Control ui, Action action)
        {
            // The event is set from an Idle handler added after the action, so the reader sends
            // the next command only once the UI thread has emptied its queue after this one.
            using (var idle = new ManualResetEventSlim()) {
                ui.Invoke((Action)(() => {
                    try {
                        action();
                    } catch (Exception ex) {
                        // Nested reflection wrappers are peeled off, so the printed message is the
                        // innermost one.
                        while (ex is TargetInvocationException && ex.InnerException != null)
                            ex = ex.InnerException;
                        // Line breaks are removed so that each error stays on one "error:" line.
                        Console.WriteLine("error: " + ex.Message.Replace("\n", " ").Replace("\r", ""));
                    }
                    EventHandler done = null;
                    // The handler unsubscribes itself, so it signals once, for this command only.
                    done = (s, e) => { System.Windows.Forms.Application.Idle -= done; idle.Set(); };
                    System.Windows.Forms.Application.Idle += done;
                }));
                idle.Wait();
            }
        }

        private static void Start(string[] args)
        {
            excel = new Excel.Application();
            excel.Visible = true;
            var addIn = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExcelDiffTool.dll"));
            // Single throws unless exactly one type in the DLL derives from AddInBase.
            host = AddInHost.Load(excel, addIn.GetTypes().Single(t => t.IsSubclassOf(typeof(AddInBase))));
            if (args.Length > 0) {
                excel.Workbooks.Open(Path.GetFullPath(args[0]));
            }
        }

        private static void Execute(string line)
        {
            // For "set B2 hello world": words is ["set", "B2 hello world"], arg is "B2 hello
            // world", args2 is ["B2", "hello world"] and rest is "hello world", inner spaces kept.
            string[] words = line.Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1].Trim() : "";
            string[] args2 = arg.Split(new[] { ' ' }, 2);
            string rest = args2.Length > 1 ? args2[1] : "";
            // Late-bound, so Range and Cells calls are resolved at run time against whatever sheet
            // is active.
            dynamic sheet = excel.ActiveSheet;
            switch (words[0]) {
                case "open":
                    excel.Workbooks.Open(Path.GetFullPath(arg));
                    break;
                case "sheet":
                    excel.ActiveWorkbook.Worksheets[arg].Activate();
                    break;
                case "select":
                    sheet.Range[arg].Select();
                    break;
                case "set":
                    // "set A1 12.5" stores the number 12.5, read with invariant culture; any text
                    // that does not parse, an empty one included, is stored as text.
                    sheet.Range[args2[0]].Value = double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? (object)number : rest;
                    break;
                case "click":
                    host.Click(arg);
                    break;
                case "ribbon":
                    ShowRibbon();
                    break;
                case "show":
                    Show(sheet, arg);
                    break;
                case "excels":
                    ShowExcels();
                    break;
                case "save":
                    // "save Book1 out.xlsx" finds Book1 in any running instance and saves it under
                    // the full path of the second word.
                    Book(args2[0]).SaveAs(Path.GetFullPath(rest));
                    break;
                case "close":
                    // Closes without saving changes.
                    Book(arg).Close(false);
                    break;
                default:
                    // Thrown like any other failure, so Run prints it as an "error:" line.
                    throw new ArgumentException("unknown command " + words[0]);
            }
        }

        private static string Text(object value)
        {
            // Newlines and tabs are escaped so that a value keeps to one line and one
            // tab-separated field.
            return Convert.ToString(value, CultureInfo.InvariantCulture)?.Replace("\r", "").Replace("\n", "\\n").Replace("\t", "\\t");
        }

        /// <summary>One line per tab ("tab name active|inactive label") and per control ("name kind enabled|disabled checked|unchecked|- supertip").</summary>
        private static void ShowRibbon()
        {
            foreach (var tab in host.Ribbons.SelectMany(r => r.Tabs)) {
                Console.WriteLine("tab {0} {1} {2}", tab.Name, tab == host.ActiveTab ? "active" : "inactive", tab.Label);
            }
            foreach (var c in host.Controls) {
                var toggle = c as RibbonToggleButton;
                // Any control that is not a toggle, button or menu is reported as "separator".
                string kind = toggle != null ? "toggle" : c is RibbonButton ? "button" : c is RibbonMenu ? "menu" : "separator";
                // TrimEnd drops the trailing space left when the supertip is empty.
                Console.WriteLine(string.Format("{0} {1} {2} {3} {4}", c.Name, kind, c.Enabled ? "enabled" : "disabled",
                    toggle == null ? "-" : toggle.Checked ? "checked" : "unchecked", Text(c.SuperTip)).TrimEnd());
            }
        }

        /// <summary>
        /// Turns a 1-based column number into letters: 28 gives 'B', then (27)/26 = 1 gives 'A', so
        /// "AB". Zero or less gives "".
        /// </summary>
        private static string Column(int column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        /// <summary>
        /// The active sheet: "sheet name active $A$1", "area $A$1:$C$3", "hidden rows: 2 5", "hidden columns: B",
        /// a header line of column letters, then per row its number and each cell's value, tab-separated;
        /// a filled cell's value is followed by [#RRGGBB].
        /// </summary>
        private static void Show(dynamic sheet, string address)
        {
            // With no address the area runs from A1 to the sheet's last used cell.
            dynamic area = address.Length > 0 ? sheet.Range[address] : sheet.Range[sheet.Cells[1, 1], sheet.Cells.SpecialCells(Excel.XlCellType.xlCellTypeLastCell)];
            int row0 = area.Row, col0 = area.Column, rows = area.Rows.Count, cols = area.Columns.Count;
            Console.WriteLine("sheet {0} active {1}", sheet.Name, excel.ActiveCell.get_Address());
            Console.WriteLine("area {0}", area.get_Address());
            // Only rows inside the area are checked, each through its cell in column 1.
            Console.WriteLine("hidden rows:" + string.Concat(Enumerable.Range(row0, rows).Where(r => (bool)sheet.Cells[r, 1].EntireRow.Hidden).Select(r => " " + r)));
            Console.WriteLine("hidden columns:" + string.Concat(Enumerable.Range(col0, cols).Where(c => (bool)sheet.Cells[1, c].EntireColumn.Hidden).Select(c => " " + Column(c))));
            Console.WriteLine(string.Concat(Enumerable.Range(col0, cols).Select(c => "\t" + Column(c))));
            for (int r = row0; r < row0 + rows; r++) {
                string text = r.ToString();
                for (int c = col0; c < col0 + cols; c++) {
                    dynamic cell = sheet.Cells[r, c];
                    // Interior.Color comes back as a double in BGR order; white counts as no fill.
                    int bgr = (int)(double)cell.Interior.Color;
                    // The low byte is red: a bgr of 255 prints "[#FF0000]".
                    text += "\t" + Text(cell.Value2) + (bgr == 0xFFFFFF ? "" : string.Format("[#{0:X2}{1:X2}{2:X2}]", bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF));
                }
                Console.WriteLine(text);
            }
        }

        /// <summary>Per Excel instance "excel N visible|hidden book sheet cell" (- where none), then "  book name path" per workbook.</summary>
        private static void ShowExcels()
        {
            int n = 0;
            foreach (Excel.Application app in Excel.Application.Instances) {
                // An instance without workbooks prints "-" for book, sheet and cell.
                bool any = app.Workbooks.Count > 0;
                Console.WriteLine("excel {0} {1} {2} {3} {4}", ++n, app.Visible ? "visible" : "hidden",
                    any ? app.ActiveWorkbook.Name : "-", any ? ((dynamic)app.ActiveSheet).Name : "-", any ? app.ActiveCell.get_Address() : "-");
                foreach (Excel.Workbook book in app.Workbooks) {
                    Console.WriteLine("  book {0} {1}", book.Name, book.FullName);
                }
            }
        }

        private static Excel.Workbook Book(string name)
        {
            // Compares names without regard to case across all instances and takes the first
            // match.
            return Excel.Application.Instances.SelectMany(a => a.Workbooks.Cast<Excel.Workbook>()).FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("no workbook " + name);
        }
    }
}
