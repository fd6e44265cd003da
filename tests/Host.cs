using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExcelDiffTool.Tests
{
    /// <summary>
    /// One Excel stand-in with the add-in loaded, as the host example loads it, shared by all tests (VSTO's
    /// Globals are set once a process). Commands run on its WinForms thread; dialogs are answered here.
    /// </summary>
    public sealed class Host
    {
        private static Host instance;
        public static Host Instance => instance ?? (instance = new Host());
        public static readonly string Examples = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example"));

        public Excel.Application Excel;
        public AddInHost AddIn;
        private Control ui;
        private readonly Queue<Tuple<Type, Action<Form>>> answers = new Queue<Tuple<Type, Action<Form>>>();
        private readonly List<string> unexpected = new List<string>();
        private static int count;

        private Host()
        {
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() => {
                ui = new Control();
                var handle = ui.Handle;
                ready.Set();
                System.Windows.Forms.Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            Run(() => {
                Excel = new Excel.Application() { Visible = true };
                AddIn = AddInHost.Load(Excel, typeof(ThisAddIn));
            });
        }

        internal Ribbon1 Ribbon => Globals.Ribbons.Ribbon1;

        /// <summary>Answers the next dialog of type T that the following Run shows.</summary>
        public void Answer<T>(Action<T> answer) where T : Form
        {
            answers.Enqueue(Tuple.Create(typeof(T), (Action<Form>)(f => answer((T)f))));
        }

        /// <summary>Answers the next WinForms MessageBox; the answer gets the box and its message text.</summary>
        public void AnswerMessageBox(Action<Form, string> answer)
        {
            var type = typeof(MessageBox).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");
            var text = type.GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            answers.Enqueue(Tuple.Create(type, (Action<Form>)(f => answer(f, (string)text.GetValue(f)))));
        }

        /// <summary>Runs on the UI thread and waits until it is idle again; fails on a dialog nobody expected.</summary>
        public T Run<T>(Func<T> action)
        {
            T result = default(T);
            Exception error = null;
            using (var idle = new ManualResetEventSlim())
            using (var watch = new System.Threading.Timer(_ => ui.BeginInvoke((Action)AnswerDialogs), null, 100, 100)) {
                ui.Invoke((Action)(() => {
                    try { result = action(); } catch (Exception ex) { error = ex; }
                    EventHandler done = null;
                    done = (s, e) => { System.Windows.Forms.Application.Idle -= done; idle.Set(); };
                    System.Windows.Forms.Application.Idle += done;
                }));
                idle.Wait();
            }
            if (error != null) throw new Exception(error.Message, error);
            // Emptied as they are checked, so that one failing test leaves nothing behind for the next.
            var seen = unexpected.ToArray();
            var left = answers.ToArray();
            unexpected.Clear();
            answers.Clear();
            Assert.Empty(seen);
            Assert.Empty(left);
            return result;
        }

        public void Run(Action action) => Run(() => { action(); return 0; });

        private void AnswerDialogs()
        {
            foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToArray()) {
                if (answers.Count > 0 && answers.Peek().Item1.IsInstanceOfType(form)) {
                    answers.Dequeue().Item2(form);
                } else {
                    unexpected.Add(form.GetType().Name + ": " + string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
                    form.DialogResult = DialogResult.Cancel;
                }
            }
        }

        public void Click(string control) => Run(() => AddIn.Click(control));

        public RibbonControl Control(string name) => AddIn.Controls.Single(c => c.Name == name);

        public void Select(string address) => Run(() => ((Excel._Worksheet)Excel.ActiveSheet).Range[address].Select());

        public string ActiveCell => Run(() => Excel.ActiveCell.get_Address());

        public dynamic Cell(string address) => ((Excel._Worksheet)Excel.ActiveSheet).Range[address];

        /// <summary>The control of type T shown in a visible task pane window, or null.</summary>
        public T Pane<T>() where T : UserControl => Run(() => System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible).SelectMany(f => f.Controls.OfType<T>()).FirstOrDefault());

        /// <summary>
        /// Copies the example books to a new folder, compares them with ExcelDiff.exe as a user does, and opens
        /// the result in the host.
        /// </summary>
        public Excel.Workbook OpenResult(params string[] books) => OpenResult(null, books);

        /// <summary>As above; <paramref name="change"/> gets the folder of the copies and edits them before they are compared.</summary>
        public Excel.Workbook OpenResult(Action<string> change, params string[] books)
        {
            string dir = Path.Combine(Path.GetTempPath(), "ExcelDiffToolTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var files = books.Select(b => { string f = Path.Combine(dir, b); File.Copy(Path.Combine(Examples, b), f); return f; }).ToList();
            change?.Invoke(dir);
            string result = Path.Combine(dir, "result" + ++count + ".xlsx");
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExcelDiff.exe");
            using (var p = Process.Start(new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(files).Concat(new[] { "/out", result }).Select(a => "\"" + a + "\""))) { UseShellExecute = false })) {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
            return Run(() => Excel.Workbooks.Open(result));
        }

        public void Close(Excel.Workbook book) => Run(() => book.Close(false));
    }
}
