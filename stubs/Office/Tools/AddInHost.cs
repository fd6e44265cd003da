// Stand-in for the Office/VSTO host side: loads an add-in into an Excel stand-in Application the way VSTO does,
// passes on ribbon clicks and shuts the add-in down. Used by the host example and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using XL = Microsoft.Office.Interop.Excel;

namespace Microsoft.Office.Tools
{
    public sealed class AddInHost
    {
        private readonly ApplicationFactory factory = new ApplicationFactory();

        private AddInHost(XL.Application application) { Application = application; }

        public XL.Application Application { get; }
        public AddInBase AddIn { get; private set; }
        public IReadOnlyList<RibbonBase> Ribbons => factory.GetRibbonFactory().Ribbons;
        /// <summary>The tab last activated through IRibbonUI.ActivateTab (null before).</summary>
        public RibbonTab ActiveTab => factory.GetRibbonFactory().ActiveTab;

        /// <summary>
        /// Constructs the add-in (addInType's ctor (ApplicationFactory, IServiceProvider)), runs Initialize, creates
        /// every ribbon class of its assembly, runs FinishInitialization (Startup) and raises each ribbon's Load.
        /// </summary>
        public static AddInHost Load(XL.Application application, Type addInType)
        {
            var host = new AddInHost(application);
            host.AddIn = (AddInBase)Activator.CreateInstance(addInType, host.factory, new HostServices(application));
            host.AddIn.HostInitialize();
            foreach (var type in addInType.Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(RibbonBase)) && !t.IsAbstract)) {
                Activator.CreateInstance(type, true);
            }
            host.AddIn.HostFinishInitialization();
            foreach (var ribbon in host.Ribbons.ToList()) {
                ribbon.RaiseLoad();
            }
            return host;
        }

        /// <summary>Every control of every ribbon (tab, group, item order); a menu's items follow the menu.</summary>
        public IEnumerable<RibbonControl> Controls => Walk().Select(c => c.Item1);

        private IEnumerable<Tuple<RibbonControl, bool>> Walk()
        {
            return from r in Ribbons from t in r.Tabs from g in t.Groups from c in g.Items from x in Walk(c, true) select x;
        }

        private static IEnumerable<Tuple<RibbonControl, bool>> Walk(RibbonControl control, bool usable)
        {
            usable &= control.Enabled;
            yield return Tuple.Create(control, usable);
            if (control is RibbonMenu menu) {
                foreach (var x in menu.Items.SelectMany(i => Walk(i, usable))) {
                    yield return x;
                }
            }
        }

        /// <summary>
        /// A user's click on the button named <paramref name="controlName"/>: a disabled button (or one in a disabled
        /// menu) can't be clicked; a toggle button flips Checked before Click is raised, as Office does.
        /// </summary>
        public void Click(string controlName)
        {
            var found = Walk().FirstOrDefault(c => c.Item1.Name == controlName)
                ?? throw new ArgumentException("no control " + controlName);
            if (!(found.Item1 is RibbonButton button))
                throw new InvalidOperationException(controlName + " is not a button");
            if (!found.Item2)
                throw new InvalidOperationException(controlName + " is disabled");
            if (button is RibbonToggleButton toggle) {
                toggle.Checked = !toggle.Checked;
            }
            button.RaiseClick();
        }

        /// <summary>Raises each ribbon's Close, then the add-in's Shutdown, and disposes its task panes.</summary>
        public void Shutdown()
        {
            foreach (var ribbon in Ribbons) {
                ribbon.RaiseClose();
            }
            AddIn.HostShutdown();
            factory.TaskPaneCollections.ForEach(p => p.Dispose());
            foreach (var ribbon in Ribbons) {
                ribbon.Dispose();
            }
        }

        private sealed class HostServices : IServiceProvider
        {
            private readonly XL.Application application;
            public HostServices(XL.Application application) { this.application = application; }
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(application) ? application : null;
        }
    }
}
