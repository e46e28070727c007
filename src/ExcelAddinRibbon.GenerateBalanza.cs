/*
 * Builds a trial-balance XML document from the workbook and saves it. Header cells on the starting
 * sheet are validated first. Account numbers are then gathered from the "Catálogo" sheet, and
 * values from the "Balanza" sheet from row 14 down. Each Balanza row is checked against the
 * catalog and Validators.ValidateBalanza, and becomes one Ctas element. Every range read goes
 * through the shared `sheet` field, so the reads depend on the order of the ChangeSheet calls. If
 * the element count matches the expected rows, the user picks a path, and the file is saved and
 * passed to Tools.Compress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ExcelAddin.Balanza;
using ExcelAddIn.Properties;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using ExcelAddIn.Comun;
using System.IO;
using System.Xml;
using System.IO.Compression;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon
    {
        private void GenerateBalanza()
        {
            var namespaceXsi = Settings.Default.Namespace;
            var namespaceBCE = Settings.Default.BalanzaComprobacionNamespace;
            var namespaceBCEXsd = Settings.Default.BalanzaComprobacionXSD;

            this.IsValid = true;
            var main = new BalanzaMain() { Version = Settings.Default.AddInVersion };

            main.Rfc = Tools.GetValue("C8", sheet);
            main.TipoEnvio = Tools.GetValue("G8", sheet);
            main.FechaModif = Tools.GetValue("G9", sheet);
            main.Mes = Tools.GetValue("C9", sheet);
            main.Ano = Tools.GetValue("C10", sheet);

            var metadata = new Dictionary<string, string>();

            metadata.Add("C8", main.Rfc);
            metadata.Add("C9", main.Mes);
            metadata.Add("C10", main.Ano);
            metadata.Add("G8", main.TipoEnvio);
            metadata.Add("G9", main.FechaModif);

            // This result replaces the true set above. If it is false, the root gets no attributes
            // or accounts, and the count check below decides the outcome.
            this.IsValid = Validators.ValidateMetadata(metadata, Documents.Balanza, sheet);

            XNamespace ctabb = XNamespace.Get(namespaceBCE);
            XNamespace xsi = XNamespace.Get(namespaceXsi);
            string schemaLocation = string.Format("{0} {1}", namespaceBCE, namespaceBCEXsd);

            #region Nuevo XDocument
            XDocument doc = new XDocument(
            new XDeclaration("1.0", "utf-8", "yes"),
            new XElement(ctabb + "Balanza",
         new XAttribute(XNamespace.Xmlns + "BCE", namespaceBCE)));
            #endregion

            // The row count comes from A1 of the starting sheet and defaults to 1 when A1 is
            // empty. For example, A1 = 3 means rows 14, 15 and 16 are processed by the main loop.
            int cantidadFilas = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());

            if (this.IsValid)
            {
                doc.Root.Add(new XAttribute(XNamespace.Xmlns + "xsi", xsi.NamespaceName));
                doc.Root.Add(new XAttribute(xsi + "schemaLocation", schemaLocation));
                doc.Root.Add(new XAttribute("Version", main.Version));
                doc.Root.Add(new XAttribute("RFC", main.Rfc));
                doc.Root.Add(new XAttribute("TipoEnvio", main.TipoEnvio));
                // XContainer.Add ignores null, so FechaModBal is left out entirely when the cell
                // is empty.
                doc.Root.Add(string.IsNullOrEmpty(main.FechaModif) ? null : new XAttribute("FechaModBal", main.FechaModif));
                doc.Root.Add(new XAttribute("Mes", main.Mes));
                doc.Root.Add(new XAttribute("Anio", main.Ano));

                var row = 14;

                this.ChangeSheet("Catálogo");
                #region Lista de Cuentas
                var numCtaList = new List<string>();

                int cantidadFilasCatalogo = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());

                for (int i = 1; i <= cantidadFilasCatalogo; i++)
                {
                    Range range = sheet.Range[Tools.GetRange(row, "G", "B")];
                    Array myvalues = (Array)range.Cells.Value;
                    // Range.Value returns a 1-based two-dimensional array, so (1, 2) is the second
                    // cell of this one-row range. Empty cells are stored as empty strings, which
                    // keeps one list entry per catalog row.
                    numCtaList.Add(myvalues.GetValue(1, 2) == null ? string.Empty : myvalues.GetValue(1, 2).ToString());
                    row++;
                }
                #endregion
                this.ChangeSheet("Balanza");
                row = 14;
                #region Lista de Saldos
                var saldoIniList = new List<string>();

                int cantidadFilasBalanza = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());

                for (int i = 1; i <= cantidadFilasBalanza; i++)
                {
                    Range range = sheet.Range[Tools.GetRange(row, "F", "B")];
                    Array myvalues = (Array)range.Cells.Value;
                    // The first cell of each Balanza row is collected here and passed to
                    // ValidateBalanza along with each row.
                    saldoIniList.Add(myvalues.GetValue(1, 1) == null ? string.Empty : myvalues.GetValue(1, 1).ToString());
                    row++;
                }
                #endregion

                row = 14;
                // This loop runs for the count read from the starting sheet, not
                // cantidadFilasBalanza, and reads from whatever `sheet` now points to.
                for (int i = 1; i <= cantidadFilas; i++)
                {
                    Range range = sheet.Range[Tools.GetRange(row, "F", "B")];

                    Array myvalues = (Array)range.Cells.Value;

                    // The match is an exact string comparison with the catalog entries. The first
                    // account that is not found stops the loop after showing a message.
                    if (numCtaList.Where(x => x == Convert.ToString(myvalues.GetValue(1, 1))).Count() == 0)
                    {
                        this.IsValid = false;
                        MessageBox.Show(string.Format("El 'Número de Cuenta: {0} no existe en el Catálogo de Cuentas, favor de verificar.", Convert.ToString(myvalues.GetValue(1, 1))));
                        break;
                    }

                    // Validation stops at the first row that fails, so no later rows are added.
                    this.IsValid = Validators.ValidateBalanza(myvalues, range, sheet, saldoIniList, true);

                    if (!this.IsValid) break;


                    if (this.IsValid)
                    {
                        // Cells 1 to 5 of the row map, in order, to NumCta, SaldoIni, Debe, Haber
                        // and SaldoFin.
                        doc.Root.Add(new XElement(ctabb + "Ctas",
                                           new XAttribute("NumCta", myvalues.GetValue(1, 1).ToString()),
                                           new XAttribute("SaldoIni", myvalues.GetValue(1, 2).ToString()),
                                           new XAttribute("Debe", myvalues.GetValue(1, 3).ToString()),
                                           new XAttribute("Haber", myvalues.GetValue(1, 4).ToString()),
                                           new XAttribute("SaldoFin", myvalues.GetValue(1, 5).ToString())));
                    }

                    row++;
                }

            }


            // Only Ctas elements are ever added under the root, so this counts the accounts
            // written. For example, with cantidadFilas = 3 and a break on the second row, 1 ≠ 3
            // and the error message is shown.
            this.IsValid = doc.Root.Descendants().Count() == cantidadFilas;

            if (this.IsValid)
            {
                var dialog = new SaveFileDialog();
                dialog.Filter = "Archivos Xml | *.xml";
                dialog.DefaultExt = "xml";
                // The suggested name joins the RFC, year, month, a literal "B" and the TipoEnvio,
                // with no separators.
                dialog.FileName = string.Format("{0}{1}{2}B{3}", main.Rfc, main.Ano, main.Mes, main.TipoEnvio);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    doc.Save(dialog.FileName);
                    Tools.Compress(dialog.FileName, true);
                    MessageBox.Show("Su archivo fue correctamente generado...");
                }
                else
                    return;
            }
            else
            {
                MessageBox.Show("Se encontraron errores al generar su archivo, favor de verificar.");
            }
        }
    }
}
