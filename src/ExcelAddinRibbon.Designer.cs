namespace ExcelAddIn
{
    partial class ExcelAddinRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VSDesigner", "16.0.0.0")]
        public ExcelAddinRibbon(System.ComponentModel.IContainer container)
            : this()
        {
            if ((container != null))
            {
                container.Add(this);
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VSDesigner", "16.0.0.0")]
        public ExcelAddinRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabContabilidad = this.Factory.CreateRibbonTab();
            this.grpContabilidad = this.Factory.CreateRibbonGroup();
            this.btnTemplate = this.Factory.CreateRibbonButton();
            this.btnValidaXsd = this.Factory.CreateRibbonButton();
            // 
            // tabContabilidad
            // 
            this.tabContabilidad.Groups.Add(this.grpContabilidad);
            this.tabContabilidad.Label = "Contabilidad Electrónica";
            this.tabContabilidad.Name = "tabContabilidad";
            // 
            // grpContabilidad
            // 
            this.grpContabilidad.Items.Add(this.btnTemplate);
            this.grpContabilidad.Items.Add(this.btnValidaXsd);
            this.grpContabilidad.Label = "Contabilidad";
            this.grpContabilidad.Name = "grpContabilidad";
            // 
            // btnTemplate
            // 
            this.btnTemplate.Label = "Plantilla";
            this.btnTemplate.Name = "btnTemplate";
            this.btnTemplate.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnTemplate_Click);
            // 
            // btnValidaXsd
            // 
            this.btnValidaXsd.Label = "Generar XML";
            this.btnValidaXsd.Name = "btnValidaXsd";
            this.btnValidaXsd.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnValidaXsd_Click);
            // 
            // ExcelAddinRibbon
            // 
            this.Tabs.Add(this.tabContabilidad);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.ExcelAddinRibbon_Load);
        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tabContabilidad;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup grpContabilidad;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnTemplate;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnValidaXsd;
    }

    partial class ThisRibbonCollection
    {
        internal ExcelAddinRibbon ExcelAddinRibbon
        {
            get { return this.GetRibbon<ExcelAddinRibbon>(); }
        }
    }
}
