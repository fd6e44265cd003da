/*
 * Creates a T, adds it to the add-in's task panes under the given title, and passes Control,
 * Visible and VisibleChanged through to that pane. Dispose removes the pane from the add-in's
 * collection.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Tools;

namespace ExcelDiffTool.Views
{
    /// <summary>
    /// アドインの作業ウィンドウ (T を表示します)
    /// </summary>
    public abstract class CustomTaskPaneBase<T> : IDisposable where T : UserControl, new()
    {
        private CustomTaskPane pane;

        protected CustomTaskPaneBase(string title)
        {
            this.pane = Globals.ThisAddIn.CustomTaskPanes.Add(new T(), title);
        }

        public T Control
        {
            get { return (T)this.pane.Control; }
        }

        public bool Visible
        {
            get { return this.pane.Visible; }
            set { this.pane.Visible = value; }
        }

        /// <summary>
        /// Handlers are attached straight to the pane, so removing one needs the same delegate that
        /// was added.
        /// </summary>
        public event EventHandler VisibleChanged
        {
            add { this.pane.VisibleChanged += value; }
            remove { this.pane.VisibleChanged -= value; }
        }

        public void Dispose()
        {
            Globals.ThisAddIn.CustomTaskPanes.Remove(this.pane);
        }
    }
}
