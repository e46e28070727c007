// Stand-in for the VSTO runtime (Microsoft.Office.Tools, .Excel and .Ribbon): it does not run here.
// It holds what the add-in's start and ribbon call, and what a host needs to start the add-in and
// press its buttons.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase
    {
        protected AddInBase(Excel.ApplicationFactory factory) { Factory = factory; }

        public Excel.ApplicationFactory Factory { get; }

        /// <summary>The ribbons that the add-in made when it was started.</summary>
        public RibbonBase[] RibbonObjects { get; private set; } = new RibbonBase[0];

        public event EventHandler Startup;

        protected virtual RibbonBase[] CreateRibbonObjects() => new RibbonBase[0];

        /// <summary>What the runtime does when Excel loads the add-in: it makes the ribbons, raises
        /// Startup, then each ribbon's Load.</summary>
        public void Start()
        {
            RibbonObjects = CreateRibbonObjects();
            Startup?.Invoke(this, EventArgs.Empty);
            foreach (var ribbon in RibbonObjects) ribbon.RaiseLoad();
        }
    }
}

namespace Microsoft.Office.Tools.Excel
{
    public class ApplicationFactory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory() => ribbonFactory;
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonUIEventArgs : EventArgs { }

    public class RibbonControlEventArgs : EventArgs { }

    public class RibbonFactory
    {
        internal List<RibbonBase> Ribbons { get; } = new List<RibbonBase>();

        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
    }

    public class RibbonBase : Component
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            factory.Ribbons.Add(this);
        }

        public RibbonFactory Factory { get; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        public event RibbonUIEventHandler Load;

        internal void RaiseLoad() => Load?.Invoke(this, new RibbonUIEventArgs());

        /// <summary>Presses the button with this label, as a user does.</summary>
        public void PerformClick(string label)
        {
            var button = Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items).OfType<RibbonButton>().First(b => b.Label == label);
            button.RaiseClick();
        }
    }

    public class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;

        protected RibbonCollectionBase(RibbonFactory factory) { this.factory = factory; }

        public T GetRibbon<T>() where T : RibbonBase => factory.Ribbons.OfType<T>().FirstOrDefault();
    }

    public class RibbonControl : Component
    {
        public string Label { get; set; }
        public string Name { get; set; }
    }

    public class RibbonTab : RibbonControl
    {
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonControl
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonButton : RibbonControl
    {
        public event RibbonControlEventHandler Click;

        internal void RaiseClick() => Click?.Invoke(this, new RibbonControlEventArgs());
    }
}
