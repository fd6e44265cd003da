// Stand-in for the VSTO runtime's add-in base and custom task panes (Microsoft.Office.Tools,
// Microsoft.Office.Tools.Excel.ApplicationFactory). A visible task pane shows its control in a tool window.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools.Excel
{
    /// <summary>
    /// Unlike VSTO, this stub ignores all five arguments. It only records the collection, which
    /// AddInHost.Shutdown later disposes.
    /// </summary>
    public sealed class ApplicationFactory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();
        internal readonly List<CustomTaskPaneCollection> TaskPaneCollections = new List<CustomTaskPaneCollection>();

        internal ApplicationFactory() { }

        public RibbonFactory GetRibbonFactory() => ribbonFactory;

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(object host, object hostItem, string primaryCookie, string identifier, object containerComponent)
        {
            var panes = new CustomTaskPaneCollection();
            TaskPaneCollections.Add(panes);
            return panes;
        }
    }
}

namespace Microsoft.Office.Tools
{
    public class AddInBase
    {
        private readonly IServiceProvider serviceProvider;

        public AddInBase(Excel.ApplicationFactory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual void Initialize() { }
        protected virtual void FinishInitialization() { }
        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);
        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);

        /// <summary>The host's object for <paramref name="type"/>: the Excel Application the add-in is loaded into.</summary>
        protected T GetHostItem<T>(Type type, string cookie) => (T)serviceProvider.GetService(type);

        internal void HostInitialize() => Initialize();
        internal void HostFinishInitialization() => FinishInitialization();
        internal void HostShutdown() => OnShutdown();
    }

    public sealed class CustomTaskPaneCollection : IDisposable
    {
        private readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();

        internal CustomTaskPaneCollection() { }

        public CustomTaskPane Add(UserControl control, string title)
        {
            var pane = new CustomTaskPane(control, title);
            panes.Add(pane);
            return pane;
        }

        public void Remove(CustomTaskPane customTaskPane)
        {
            if (panes.Remove(customTaskPane)) {
                customTaskPane.Dispose();
            }
        }

        public void Dispose()
        {
            panes.ForEach(p => p.Dispose());
            panes.Clear();
        }
    }

    public sealed class CustomTaskPane : IDisposable
    {
        private readonly Form window;

        /// <summary>
        /// Office docks a task pane inside the Excel window. This stub instead puts the control,
        /// filling it, into a separate sizable tool window that starts hidden.
        /// </summary>
        internal CustomTaskPane(UserControl control, string title)
        {
            Control = control;
            window = new Form {
                Text = title,
                FormBorderStyle = FormBorderStyle.SizableToolWindow,
                ShowInTaskbar = false,
                ClientSize = control.Size,
            };
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
            // The user closing the window hides the pane, as closing a task pane does in Office.
            window.FormClosing += (s, e) => {
                if (e.CloseReason == CloseReason.UserClosing) {
                    e.Cancel = true;
                    Visible = false;
                }
            };
        }

        public UserControl Control { get; }
        public string Title => window.Text;
        public event EventHandler VisibleChanged;

        public bool Visible
        {
            get { return window.Visible; }
            set {
                if (window.Visible == value)
                    return;
                window.Visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose() => window.Dispose();
    }
}
