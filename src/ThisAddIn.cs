/*
 * Wires the add-in into Excel. The constructor keeps the Application and fills the Globals
 * statics. The Startup handler, raised later by AddInBase, subscribes the ribbon's handlers to
 * five Application events. Globals.Factory must be set before Startup runs, because Ribbons builds
 * its collection from it.
 */
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn
{
    /// <summary>
    /// The add-in as the VSTO runtime creates it: it joins Excel's events to the ribbon's handlers.
    /// </summary>
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        internal Excel.Application Application;

        public ThisAddIn(Microsoft.Office.Tools.Excel.ApplicationFactory factory, Excel.Application application)
            : base(factory)
        {
            Application = application;
            Globals.Factory = factory;
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
        }

        protected override RibbonBase[] CreateRibbonObjects()
        {
            // This single ribbon is what Startup reaches through Globals.Ribbons.
            return new RibbonBase[] { new ExcelAddinRibbon() };
        }

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            var ribbon = Globals.Ribbons.ExcelAddinRibbon;
            Application.WorkbookOpen += ribbon.Application_WorkbookOpen;
            Application.WorkbookBeforeSave += ribbon.Application_WorkbookBeforeSave;
            Application.WorkbookBeforeClose += ribbon.Application_WorkbookBeforeClose;
            Application.SheetActivate += ribbon.Application_SheetActivate;
            Application.SheetSelectionChange += ribbon.Application_SheetSelectionChange;
        }
    }

    internal sealed partial class Globals
    {
        private Globals() { }

        internal static ThisAddIn ThisAddIn;

        internal static Microsoft.Office.Tools.Excel.ApplicationFactory Factory;

        /// <summary>
        /// Each read builds a new collection from the factory's ribbon factory.
        /// </summary>
        internal static ThisRibbonCollection Ribbons => new ThisRibbonCollection(Factory.GetRibbonFactory());
    }

    internal sealed partial class ThisRibbonCollection : RibbonCollectionBase
    {
        internal ThisRibbonCollection(RibbonFactory factory) : base(factory) { }
    }
}
