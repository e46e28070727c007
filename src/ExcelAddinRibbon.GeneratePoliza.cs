/*
 * Turns the workbook into the PolizasPeriodo XML. GeneratePoliza reads the header cells, then
 * walks the Póliza, Transacción and comprobante sheets in that fixed order. Each sheet is read
 * through DataRows, which cuts the active sheet's data area into one range per row. Every row
 * first goes through a Validators method, which paints its cells, and only a row that passes
 * becomes an element. The shared IsValid field carries the outcome from one stage to the next, and
 * later stages look up elements built by earlier ones, so the stages must keep their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ExcelAddIn.Comun;
using ExcelAddin.Poliza;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon
    {
        /// <summary>
        /// Builds the journal-entry XML: each Póliza row, each Transacción row inside the Poliza
        /// that its NumPoliza names, and each row of the six comprobante sheets inside the
        /// Transaccion that its first column names. Each stage runs only while IsValid is still
        /// true; the file is saved and compressed only if every stage passed.
        /// </summary>
        private void GeneratePoliza()
        {
            string XPolizas = Properties.Settings.Default.PolizasPeriodoNamespace;
            string XPolizasXSD = Properties.Settings.Default.PolizasPeriodoXSD;
            PolizaMain poliza = new PolizaMain
            {
                Version = Properties.Settings.Default.AddInVersion,
                Rfc = Tools.GetValue("C8", sheet),
                Mes = Tools.GetValue("C9", sheet),
                Ano = Tools.GetValue("C10", sheet),
                TipoSolicitud = Tools.GetValue("G8", sheet),
                NumOrden = Tools.GetValue("G9", sheet),
                NumTramite = Tools.GetValue("G10", sheet)
            };
            // The keys are the addresses of the header cells that the values were read from.
            Dictionary<string, string> metadata = new Dictionary<string, string>
            {
                { "C8", poliza.Rfc },
                { "C9", poliza.Mes },
                { "C10", poliza.Ano },
                { "G8", poliza.TipoSolicitud },
                { "G9", poliza.NumOrden },
                { "G10", poliza.NumTramite }
            };
            // This result gates everything below: if the header cells are bad, no row sheet is
            // read.
            this.IsValid = Validators.ValidateMetadata(metadata, Documents.Poliza, sheet);

            XNamespace polizasNamespace = XNamespace.Get(XPolizas);
            XNamespace schemaInstanceNamespace = XNamespace.Get(Properties.Settings.Default.Namespace);
            // The root always carries the PLZ prefix declaration. Its other attributes are added
            // only once the header has passed.
            XDocument xDocument = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                new XElement(polizasNamespace + "Polizas", new XAttribute(XNamespace.Xmlns + "PLZ", XPolizas)));

            if (this.IsValid)
            {
                xDocument.Root.Add(new XAttribute(XNamespace.Xmlns + "xsi", schemaInstanceNamespace.NamespaceName));
                // schemaLocation holds the namespace and its XSD separated by one space, the pair
                // form that XML Schema expects.
                xDocument.Root.Add(new XAttribute(schemaInstanceNamespace + "schemaLocation", string.Format("{0} {1}", XPolizas, XPolizasXSD)));
                xDocument.Root.Add(new XAttribute("Version", poliza.Version));
                xDocument.Root.Add(new XAttribute("RFC", poliza.Rfc));
                xDocument.Root.Add(new XAttribute("Mes", poliza.Mes));
                xDocument.Root.Add(new XAttribute("Anio", poliza.Ano));
                xDocument.Root.Add(new XAttribute("TipoSolicitud", poliza.TipoSolicitud));
                // XContainer.Add ignores null, so an empty NumOrden or NumTramite leaves the
                // attribute out rather than writing it empty.
                xDocument.Root.Add(string.IsNullOrEmpty(poliza.NumOrden) ? null : new XAttribute("NumOrden", poliza.NumOrden));
                xDocument.Root.Add(string.IsNullOrEmpty(poliza.NumTramite) ? null : new XAttribute("NumTramite", poliza.NumTramite));

                // Every NumUnIdenPol is collected before any row is validated, so that a repeated
                // one is found wherever it stands.
                List<Excel.Range> rows = DataRows("D");
                // Empty first cells become empty strings in the list; Unico never sees them,
                // because the text rule fails on the null cell first.
                List<string> polizas = rows.Select(r => ((Array)r.Cells.Value).GetValue(1, 1)?.ToString() ?? string.Empty).ToList();
                foreach (Excel.Range range in rows)
                {
                    Array myvalues = (Array)range.Cells.Value;
                    // break stops at the first bad row, so the rows below it are not painted in
                    // this run.
                    this.IsValid = Validators.ValidatePoliza(myvalues, range, sheet, polizas, true);
                    if (!this.IsValid) break;
                    // Convert.ToDateTime keeps a DateTime cell as it is and parses a text cell;
                    // either way Fecha is written as yyyy-MM-dd.
                    xDocument.Root.Add(new XElement(polizasNamespace + "Poliza",
                        new XAttribute("NumUnIdenPol", myvalues.GetValue(1, 1).ToString()),
                        new XAttribute("Fecha", Convert.ToDateTime(myvalues.GetValue(1, 2)).ToString("yyyy-MM-dd")),
                        new XAttribute("Concepto", myvalues.GetValue(1, 3).ToString())));
                }

                // Each Transaccion by its own number (the Transacción column), which the
                // comprobante rows name.
                Dictionary<string, XElement> transacciones = new Dictionary<string, XElement>();
                if (this.IsValid)
                {
                    ChangeSheet("Transacción");
                    // The sheet stays unprotected while its cells are painted and is protected
                    // again after the loop.
                    UnprotectSheet();
                    rows = DataRows("H");
                    // The póliza and account pairs of every line feed the repeated-account check
                    // in ValidateTransaccion.
                    List<Transaccion> lineas = rows.Select(r => (Array)r.Cells.Value).Select(v => new Transaccion
                    {
                        NumPoliza = v.GetValue(1, 1)?.ToString() ?? string.Empty,
                        NumCta = v.GetValue(1, 2)?.ToString() ?? string.Empty
                    }).ToList();
                    foreach (Excel.Range range in rows)
                    {
                        Array myvalues = (Array)range.Cells.Value;
                        this.IsValid = Validators.ValidateTransaccion(myvalues, range, sheet, lineas, true);
                        if (!this.IsValid) break;
                        string numPoliza = myvalues.GetValue(1, 1).ToString();
                        // Column 7 holds the transaction's own number, the key that comprobante
                        // rows give in their first column.
                        string numero = myvalues.GetValue(1, 7).ToString();
                        // NumUnIdenPol values are unique at this point, since each one passed
                        // Unico, so the first match is the only one.
                        XElement padre = xDocument.Root.Elements(polizasNamespace + "Poliza").FirstOrDefault(p => (string)p.Attribute("NumUnIdenPol") == numPoliza);
                        // A missing parent is reported before a repeated number. Either one shows
                        // a message box and ends the stage.
                        string error = padre == null ? $"El numero de Poliza {numPoliza} en la seccion de Transacción no existe, favor de verificar"
                            : transacciones.ContainsKey(numero) ? $"El numero de Transacción {numero} se encuentra duplicado, favor de verificar" : null;
                        if (error != null)
                        {
                            MessageBox.Show(error);
                            this.IsValid = false;
                            break;
                        }
                        transacciones[numero] = new XElement(polizasNamespace + "Transaccion",
                            new XAttribute("NumCta", myvalues.GetValue(1, 2).ToString()),
                            new XAttribute("DesCta", myvalues.GetValue(1, 3).ToString()),
                            new XAttribute("Concepto", myvalues.GetValue(1, 4).ToString()),
                            new XAttribute("Debe", myvalues.GetValue(1, 5).ToString()),
                            new XAttribute("Haber", myvalues.GetValue(1, 6).ToString()));
                        // The dictionary and the Poliza hold the same XElement, so comprobantes
                        // added to it later appear inside the Poliza.
                        padre.Add(transacciones[numero]);
                    }
                    // break leaves only the loop, so this line is reached even when a row failed,
                    // and the sheet is protected again.
                    ProtectSheet();
                }

                // Each comprobante sheet: its name, last column, validator, element, and the
                // attributes that its columns after the first become, in order.
                var comprobantes = new[]
                {
                    Tuple.Create("Compra Nacional", "G", (Func<Array, Excel.Range, object, bool, int, bool>)Validators.ValidateCompraNacional, "CompNal",
                        new[] { "UUID_CFDI", "RFC", "MontoTotal", "Moneda", "TipCamb" }),
                    Tuple.Create("Otra Compra Nacional", "H", (Func<Array, Excel.Range, object, bool, int, bool>)Validators.ValidateOtraCompraNacional, "CompNalOtr",
                        new[] { "CFD_CBB_Serie", "CFD_CBB_NumFol", "RFC", "MontoTotal", "Moneda", "TipCamb" }),
                    Tuple.Create("Compra Extranjera", "G", (Func<Array, Excel.Range, object, bool, int, bool>)Validators.ValidateCompraExtranjera, "CompExt",
                        new[] { "NumFactExt", "TaxID", "MontoTotal", "Moneda", "TipCamb" }),
                    Tuple.Create("Cheque", "L", (Func<Array, Excel.Range, object, bool, int, bool>)Validators.ValidateCheque, "Cheque",
                        new[] { "Num", "BanEmisNal", "BanEmisExt", "CtaOri", "Fecha", "Benef", "RFC", "Monto", "Moneda", "TipCamb" }),
                    Tuple.Create("Transferencia", "N", (Func<Array, Excel.Range, object, bool, int, bool>)Validators.ValidateTransferencia, "Transferencia",
                        new[] { "CtaOri", "BancoOriNal", "BancoOriExt", "CtaDest", "BancoDestNal", "BancoDestExt", "Fecha", "Benef", "RFC", "Monto", "Moneda", "TipCamb" }),
                    Tuple.Create("Otro Método Pago", "I", (Func<Array, Excel.Range, object, bool, int, bool>)Validators.ValidateOtroMetodoPago, "OtrMetodoPago",
                        new[] { "MetPagoPol", "Fecha", "Benef", "RFC", "Monto", "Moneda", "TipCamb" })
                };
                // Where re-checks IsValid before each sheet, so once one sheet fails, the
                // remaining sheets are neither switched to nor read.
                foreach (var comprobante in comprobantes.Where(c => this.IsValid))
                {
                    ChangeSheet(comprobante.Item1);
                    UnprotectSheet();
                    // lastIndex counts the transaction-number column plus one per attribute, which
                    // matches the sheet's width. Compra Nacional has 5 attributes, so 6 columns, B
                    // to G; Cheque has 10, so 11 columns, B to L.
                    int lastIndex = comprobante.Item5.Length + 1;
                    foreach (Excel.Range range in DataRows(comprobante.Item2))
                    {
                        Array myvalues = (Array)range.Cells.Value;
                        // An empty row passes and is left out of the XML.
                        bool isOptional = Tools.IsOptional(myvalues, lastIndex, sheet);
                        // The empty-row flag goes to the validator as vacia, which accepts the row
                        // without painting it.
                        this.IsValid = comprobante.Item3(myvalues, range, sheet, isOptional, lastIndex);
                        if (!this.IsValid) break;
                        if (isOptional) continue;
                        string numero = myvalues.GetValue(1, 1).ToString();
                        // Numbers exist only for transactions kept by the Transacción stage; an
                        // unknown number stops the run.
                        if (!transacciones.TryGetValue(numero, out XElement transaccion))
                        {
                            MessageBox.Show($"El numero de Transacción {numero} en la seccion de {comprobante.Item1} no existe, favor de verificar");
                            this.IsValid = false;
                            break;
                        }
                        // Attribute i is read from column i + 2, since column 1 holds the
                        // transaction number; in Cheque, Fecha is attribute 4 and comes from
                        // column 6 (G). Blank cells give null, which Add ignores, so empty
                        // optional columns are left out. Date cells are written as yyyy-MM-dd.
                        transaccion.Add(new XElement(polizasNamespace + comprobante.Item4, comprobante.Item5.Select((name, i) =>
                            myvalues.GetValue(1, i + 2) == null ? null : new XAttribute(name, myvalues.GetValue(1, i + 2) is DateTime fecha ? fecha.ToString("yyyy-MM-dd") : myvalues.GetValue(1, i + 2).ToString()))));
                    }
                    ProtectSheet();
                }
                // This runs whether or not a row stage failed, so a run that got past the header
                // always ends on the Póliza sheet.
                ChangeSheet("Póliza");
            }
            if (this.IsValid)
            {
                // The suggested name joins the RFC, year and month as read from the header cells,
                // followed by PL.
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Filter = "Archivos Xml | *.xml",
                    DefaultExt = "xml",
                    FileName = $"{poliza.Rfc}{poliza.Ano}{poliza.Mes}PL"
                };
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    xDocument.Save(saveFileDialog.FileName);
                    Tools.Compress(saveFileDialog.FileName, true);
                    MessageBox.Show("Su archivo fue correctamente generado...");
                }
            }
            else
            {
                // The same message covers every failure. For row errors, the details are in the
                // red cells' comments or in the message box shown earlier.
                MessageBox.Show("Se encontraron errores al generar su archivo, favor de verificar.");
            }
        }

        // The data rows of the active sheet from B to lastColumn: from row 14, as many as A1 says.
        private List<Excel.Range> DataRows(string lastColumn)
        {
            // Rows run from 14 to 13 + count: a count of 3 gives rows 14, 15 and 16, and a count
            // of 0 gives no rows, so that stage adds nothing. Each range spans column B to
            // lastColumn, so cell 1 of a row is column B.
            return Enumerable.Range(14, RowsNumberDetalleAuxiliarCuentas).Select(row => (Excel.Range)sheet.Range[Tools.GetRange(row, lastColumn, "B")]).ToList();
        }
    }
}
