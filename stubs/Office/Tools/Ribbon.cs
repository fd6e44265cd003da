// Stand-in for the VSTO runtime's ribbon (Microsoft.Office.Tools.Ribbon) and Office's IRibbonUI: the ribbon
// controls the add-in's designer creates, held in memory; AddInHost raises Load, Close and the clicks.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Core
{
    public interface IRibbonUI
    {
        void ActivateTab(string ControlID);
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        internal RibbonControlEventArgs(RibbonControl control) { Control = control; }
        public RibbonControl Control { get; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
        internal RibbonUIEventArgs(IRibbonUI ribbonUI) { RibbonUI = ribbonUI; }
        public IRibbonUI RibbonUI { get; }
    }

    /// <summary>Creates the controls of every ribbon of one add-in; they share one IRibbonUI, as in Office.</summary>
    public sealed class RibbonFactory : IRibbonUI
    {
        internal readonly List<RibbonBase> Ribbons = new List<RibbonBase>();
        internal RibbonTab ActiveTab;

        internal RibbonFactory() { }

        public RibbonTab CreateRibbonTab() => new RibbonTab(this);
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup(this);
        public RibbonButton CreateRibbonButton() => new RibbonButton(this);
        public RibbonToggleButton CreateRibbonToggleButton() => new RibbonToggleButton(this);
        public RibbonMenu CreateRibbonMenu() => new RibbonMenu(this);
        public RibbonSeparator CreateRibbonSeparator() => new RibbonSeparator(this);

        void IRibbonUI.ActivateTab(string ControlID)
        {
            ActiveTab = Ribbons.SelectMany(r => r.Tabs).FirstOrDefault(t => t.ControlId.ToString() == ControlID)
                ?? throw new ArgumentException("no tab " + ControlID);
        }
    }

    public abstract class RibbonBase : Component
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            factory.Ribbons.Add(this);
        }

        public RibbonFactory Factory { get; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public event RibbonUIEventHandler Load;
        public event EventHandler Close;

        /// <summary>
        /// These three calls do nothing in this stub, while VSTO's ribbon suspends, resumes and
        /// performs its layout with them; designer code that calls them runs unchanged.
        /// </summary>
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }

        internal void RaiseLoad() => Load?.Invoke(this, new RibbonUIEventArgs(Factory));
        internal void RaiseClose() => Close?.Invoke(this, EventArgs.Empty);
    }

    public abstract class RibbonComponent
    {
        internal RibbonComponent(RibbonFactory factory) { RibbonUI = factory; }

        public string Name { get; set; }
        public IRibbonUI RibbonUI { get; }

        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public sealed class RibbonControlId
    {
        private readonly RibbonTab tab;
        internal RibbonControlId(RibbonTab tab) { this.tab = tab; }
        public override string ToString() => tab.Name;
    }

    public sealed class RibbonTab : RibbonComponent
    {
        internal RibbonTab(RibbonFactory factory) : base(factory) { ControlId = new RibbonControlId(this); }
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
        public string Label { get; set; }
        public RibbonControlId ControlId { get; }
    }

    public sealed class RibbonGroup : RibbonComponent
    {
        internal RibbonGroup(RibbonFactory factory) : base(factory) { }
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
        public string Label { get; set; }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        internal RibbonControl(RibbonFactory factory) : base(factory) { }
        public bool Enabled { get; set; } = true;
        public string Label { get; set; }
        public string SuperTip { get; set; }
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public RibbonControlSize ControlSize { get; set; }
    }

    public class RibbonButton : RibbonControl
    {
        internal RibbonButton(RibbonFactory factory) : base(factory) { }
        public event RibbonControlEventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, new RibbonControlEventArgs(this));
    }

    public sealed class RibbonToggleButton : RibbonButton
    {
        internal RibbonToggleButton(RibbonFactory factory) : base(factory) { }
        public bool Checked { get; set; }
    }

    public sealed class RibbonMenu : RibbonControl
    {
        internal RibbonMenu(RibbonFactory factory) : base(factory) { }
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
        public bool Dynamic { get; set; }
        public RibbonControlSize ItemSize { get; set; }
    }

    public sealed class RibbonSeparator : RibbonControl
    {
        internal RibbonSeparator(RibbonFactory factory) : base(factory) { }
    }

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;
        protected RibbonCollectionBase(RibbonFactory factory) { this.factory = factory; }
        protected T GetRibbon<T>() where T : RibbonBase => factory.Ribbons.OfType<T>().FirstOrDefault();
    }
}
