/*
 * Builds an auxiliary-folios XML report from the workbook and saves it to a file the user picks.
 * Header cells fill an AuxiliarCuentas object, which is validated first. The policy sheet then
 * yields one DetAuxFol element per distinct policy number. Three voucher sheets follow, and each
 * of their rows is attached under the DetAuxFol whose NumUnIdenPol equals the row's first column.
 * The IsValid field carries the outcome from stage to stage: each later stage runs only while it
 * is still true, and the first failing row ends its stage.
 */
using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;
using ExcelAddIn.Comun;
using ExcelAddin.AuxiliarCtas;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon
    {
        private void GenerateAuxiliarFolios()
        {
            // The report namespace and the XSD location both come from settings and are joined at
            // 44 into the space-separated "namespace location" pair that xsi:schemaLocation
            // expects.
            string XSchemaInstance = Properties.Settings.Default.Namespace;
            string XAuxiliarFolios = Properties.Settings.Default.AuxiliarFoliosNamespace;
            string XAuxiliarFoliosXSD = Properties.Settings.Default.AuxiliarFoliosXSD;
            this.IsValid = true;
            // The header is read from fixed cells: C8 to C10 hold RFC, month and year, and G8 to
            // G10 hold request type, order number and procedure number.
            AuxiliarCuentas auxiliarFolios = new AuxiliarCuentas
            {
                Version = Properties.Settings.Default.AddInVersion,
                Rfc = Tools.GetValue("C8", sheet),
                Mes = Tools.GetValue("C9", sheet),
                Ano = Tools.GetValue("C10", sheet),
                TipoSolicitud = Tools.GetValue("G8", sheet),
                NumOrden = Tools.GetValue("G9", sheet),
                NumTramite = Tools.GetValue("G10", sheet)
            };
            // Keys repeat the cell addresses just read, so ValidateMetadata receives each header
            // value paired with the cell it came from.
            Dictionary<string, string> metadata = new Dictionary<string, string>
            {
                { "C8", auxiliarFolios.Rfc },
                { "C9", auxiliarFolios.Mes },
                { "C10", auxiliarFolios.Ano },
                { "G8", auxiliarFolios.TipoSolicitud },
                { "G9", auxiliarFolios.NumOrden },
                { "G10", auxiliarFolios.NumTramite }
            };
            // This overwrites the true set above, so the header result alone decides whether the
            // body at 53 runs.
            this.IsValid = Validators.ValidateMetadata(metadata, Documents.Poliza, sheet);

            XNamespace auxiliarNamespace = XNamespace.Get(XAuxiliarFolios);
            XNamespace schemaInstanceNamespace = XNamespace.Get(XSchemaInstance);
            XNamespace schemaLocation = string.Format("{0} {1}", XAuxiliarFolios, XAuxiliarFoliosXSD);

            // The root and its auxiliar prefix declaration are created even when the header fails;
            // every other attribute and child is added only inside the valid branch.
            XDocument xDocument =
            new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                    new XElement(auxiliarNamespace + "RepAuxFol",
                        new XAttribute(XNamespace.Xmlns + "auxiliar", XAuxiliarFolios)
                    )
            );
            // A failed header skips every sheet loop and falls through to the generic error
            // message at 244.
            if (this.IsValid)
            {
                xDocument.Root.Add(new XAttribute(XNamespace.Xmlns + "xsi", schemaInstanceNamespace.NamespaceName));
                xDocument.Root.Add(new XAttribute(schemaInstanceNamespace + "schemaLocation", schemaLocation));
                xDocument.Root.Add(new XAttribute("Version", auxiliarFolios.Version));
                xDocument.Root.Add(new XAttribute("RFC", auxiliarFolios.Rfc));
                xDocument.Root.Add(new XAttribute("Mes", auxiliarFolios.Mes));
                xDocument.Root.Add(new XAttribute("Anio", auxiliarFolios.Ano));
                xDocument.Root.Add(new XAttribute("TipoSolicitud", auxiliarFolios.TipoSolicitud));
                // XContainer.Add ignores null, so an empty or missing order or procedure number
                // leaves that attribute out rather than writing an empty one.
                xDocument.Root.Add(string.IsNullOrEmpty(auxiliarFolios.NumOrden) ? null : new XAttribute("NumOrden", auxiliarFolios.NumOrden));
                xDocument.Root.Add(string.IsNullOrEmpty(auxiliarFolios.NumTramite) ? null : new XAttribute("NumTramite", auxiliarFolios.NumTramite));

                // auxiliares records policy numbers already emitted so duplicates are caught.
                // polizas is filled completely before validation so the validator can check each
                // row against the whole column.
                List<string> auxiliares = new List<string>();
                List<string> polizas = new List<string>();
                // Data rows begin at row 14, and cell A1 holds how many there are. For example, A1
                // = 3 reads rows 14, 15 and 16. An empty A1 still reads one row, and non-numeric
                // text in A1 makes Convert.ToInt32 throw.
                int start = 14;
                int rowCount = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());
                for (int row = 1; row <= rowCount; row++)
                {
                    Excel.Range range = sheet.Range[Tools.GetRange(start, "C", "B")];
                    // The cast treats Range.Value as a 1-based two-dimensional array, so (1, 1) is
                    // the row's first column and (1, 2) its second.
                    Array values = (Array)range.Cells.Value;
                    // A blank cell is stored as an empty string, so the list keeps one entry per
                    // row.
                    polizas.Add(values.GetValue(1, 1) == null ? string.Empty : values.GetValue(1, 1).ToString());
                    start++;
                }

                start = 14;
                rowCount = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());
                // The second pass validates each row in order and builds the detail elements. It
                // stops at the first row that fails validation or repeats an earlier policy
                // number.
                for (int row = 1; row <= rowCount; row++)
                {
                    bool added = false;
                    Excel.Range range = sheet.Range[Tools.GetRange(start, "C", "B")];
                    Array myvalues = (Array)range.Cells.Value;
                    // The first row that fails stops the loop, so a later good row cannot hide it.
                    this.IsValid = Validators.ValidateAuxiliarFolios(myvalues, range, sheet, polizas, true);
                    if (!this.IsValid) break;
                    if (this.IsValid)
                    {
                        // A count of zero means this policy number has not been emitted yet. A
                        // repeat shows a message, clears IsValid and ends the loop, so no
                        // DetAuxFol is written for it.
                        if (auxiliares.Count(p => p == myvalues.GetValue(1, 1).ToString()) == 0)
                        {
                            auxiliares.Add(myvalues.GetValue(1, 1).ToString());
                            added = true;
                        }
                        else
                        {
                            MessageBox.Show("Uno o mas numero de Auxiliares se encuentran duplicados, favor de verificar");
                            this.IsValid = false;
                            break;
                        }
                        if (added)
                        {
                            // The date in column 2 goes through Convert.ToDateTime and is written
                            // with the fixed pattern yyyy-MM-dd, so the output does not follow the
                            // machine's date settings.
                            xDocument.Root.Add(new XElement(auxiliarNamespace + "DetAuxFol",
                                new XAttribute("NumUnIdenPol", myvalues.GetValue(1, 1).ToString()),
                                new XAttribute("Fecha", Convert.ToDateTime(myvalues.GetValue(1, 2)).ToString("yyyy-MM-dd"))));
                        }
                    }
                    start++;
                }

                if (this.IsValid)
                {
                    // The sheet is unprotected while it is read and protected again at 146. A
                    // break leaves only the for loop, so ProtectSheet still runs after a failing
                    // row.
                    ChangeSheet("Comprobante Nacional");
                    UnprotectSheet();
                    start = 14;
                    // A1 is read again after the sheet change, so each voucher sheet supplies its
                    // own row count.
                    rowCount = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());
                    for (int row = 1; row <= rowCount; row++)
                    {
                        Excel.Range range = sheet.Range[Tools.GetRange(start, "H", "B")];
                        Array myvalues = (Array)range.Cells.Value;
                        // Rows judged optional are still validated but add no element. Only rows
                        // that are both valid and not optional are attached to a policy.
                        bool isOptional = Tools.IsOptional(myvalues, 7, sheet);
                        this.IsValid = Validators.ValidateComprobanteNacional(myvalues, range, sheet, isOptional, 7);
                        if (!this.IsValid) break;
                        if (this.IsValid && !isOptional)
                        {
                            string numberPolicy = myvalues.GetValue(1, 1).ToString();
                            // The lookup compares the attribute's string value with the row's
                            // text, so one policy can collect several vouchers. A number with no
                            // DetAuxFol is treated as an error, not as a new policy.
                            XElement detalle = xDocument.Root.Elements(auxiliarNamespace + "DetAuxFol").FirstOrDefault(d => (string)d.Attribute("NumUnIdenPol") == numberPolicy);
                            if (detalle != null)
                            {
                                // UUID, total and RFC are always written. Payment method, currency
                                // and exchange rate are omitted when their cells are blank,
                                // because Add skips null.
                                detalle.Add(new XElement(auxiliarNamespace + "ComprNal",
                                    new XAttribute("UUID_CFDI", myvalues.GetValue(1, 2).ToString()),
                                    new XAttribute("MontoTotal", myvalues.GetValue(1, 3).ToString()),
                                    new XAttribute("RFC", myvalues.GetValue(1, 4).ToString()),
                                    myvalues.GetValue(1, 5) == null ? null : new XAttribute("MetPagoAux", myvalues.GetValue(1, 5).ToString()),
                                    myvalues.GetValue(1, 6) == null ? null : new XAttribute("Moneda", myvalues.GetValue(1, 6).ToString()),
                                    myvalues.GetValue(1, 7) == null ? null : new XAttribute("TipCamb", myvalues.GetValue(1, 7).ToString())));
                            }
                            else
                            {
                                MessageBox.Show($"El numero de Poliza {myvalues.GetValue(1, 1).ToString()} en la seccion de Comprobante Nacional no existe, favor de verificar");
                                this.IsValid = false;
                                break;
                            }
                        }
                        start++;
                    }
                    ProtectSheet();
                }
                if (this.IsValid)
                {
                    // This stage repeats the previous one for the other-national-voucher sheet. It
                    // runs only if every earlier stage left IsValid true, and it reads eight
                    // columns instead of seven.
                    ChangeSheet("Otro Comprobante Nacional");
                    UnprotectSheet();
                    start = 14;
                    rowCount = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());
                    for (int row = 1; row <= rowCount; row++)
                    {
                        Excel.Range range = sheet.Range[Tools.GetRange(start, "I", "B")];
                        Array myvalues = (Array)range.Cells.Value;
                        bool isOptional = Tools.IsOptional(myvalues, 8, sheet);
                        this.IsValid = Validators.ValidateOtroComprobanteNacional(myvalues, range, sheet, isOptional, 8);
                        if (!this.IsValid) break;
                        if (this.IsValid && !isOptional)
                        {
                            string numberPolicy = myvalues.GetValue(1, 1).ToString();
                            XElement detalle = xDocument.Root.Elements(auxiliarNamespace + "DetAuxFol").FirstOrDefault(d => (string)d.Attribute("NumUnIdenPol") == numberPolicy);
                            if (detalle != null)
                            {
                                // Series, payment method, currency and exchange rate are optional
                                // here. Folio number, total and RFC are written unconditionally
                                // from columns 3 to 5.
                                detalle.Add(new XElement(auxiliarNamespace + "ComprNalOtr",
                                    myvalues.GetValue(1, 2) == null ? null : new XAttribute("CFD_CBB_Serie", myvalues.GetValue(1, 2).ToString()),
                                    new XAttribute("CFD_CBB_NumFol", myvalues.GetValue(1, 3).ToString()),
                                    new XAttribute("MontoTotal", myvalues.GetValue(1, 4).ToString()),
                                    new XAttribute("RFC", myvalues.GetValue(1, 5).ToString()),
                                    myvalues.GetValue(1, 6) == null ? null : new XAttribute("MetPagoAux", myvalues.GetValue(1, 6).ToString()),
                                    myvalues.GetValue(1, 7) == null ? null : new XAttribute("Moneda", myvalues.GetValue(1, 7).ToString()),
                                    myvalues.GetValue(1, 8) == null ? null : new XAttribute("TipCamb", myvalues.GetValue(1, 8).ToString())));
                            }
                            else
                            {
                                MessageBox.Show($"El numero de Poliza {myvalues.GetValue(1, 1).ToString()} en la seccion de Otro Comprobante Nacional no existe, favor de verificar");
                                this.IsValid = false;
                                break;
                            }
                        }
                        start++;
                    }
                    ProtectSheet();
                }
                if (this.IsValid)
                {
                    // The foreign-voucher stage runs last, under the same IsValid gate, and reads
                    // seven columns like the national one.
                    ChangeSheet("Comprobante Extranjero");
                    UnprotectSheet();
                    start = 14;
                    rowCount = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());
                    for (int row = 1; row <= rowCount; row++)
                    {
                        Excel.Range range = sheet.Range[Tools.GetRange(start, "H", "B")];
                        Array myvalues = (Array)range.Cells.Value;
                        bool isOptional = Tools.IsOptional(myvalues, 7, sheet);
                        this.IsValid = Validators.ValidateComprobanteExtranjero(myvalues, range, sheet, isOptional, 7);
                        if (!this.IsValid) break;
                        if (this.IsValid && !isOptional)
                        {
                            string numberPolicy = myvalues.GetValue(1, 1).ToString();
                            XElement detalle = xDocument.Root.Elements(auxiliarNamespace + "DetAuxFol").FirstOrDefault(d => (string)d.Attribute("NumUnIdenPol") == numberPolicy);
                            if (detalle != null)
                            {
                                // Invoice number and total are written unconditionally. Tax ID,
                                // payment method, currency and exchange rate are left out when
                                // blank.
                                detalle.Add(new XElement(auxiliarNamespace + "ComprExt",
                                    new XAttribute("NumFactExt", myvalues.GetValue(1, 2).ToString()),
                                    myvalues.GetValue(1, 3) == null ? null : new XAttribute("TaxID", myvalues.GetValue(1, 3).ToString()),
                                    new XAttribute("MontoTotal", myvalues.GetValue(1, 4).ToString()),
                                    myvalues.GetValue(1, 5) == null ? null : new XAttribute("MetPagoAux", myvalues.GetValue(1, 5).ToString()),
                                    myvalues.GetValue(1, 6) == null ? null : new XAttribute("Moneda", myvalues.GetValue(1, 6).ToString()),
                                    myvalues.GetValue(1, 7) == null ? null : new XAttribute("TipCamb", myvalues.GetValue(1, 7).ToString())));
                            }
                            else
                            {
                                MessageBox.Show($"El numero de Poliza {myvalues.GetValue(1, 1).ToString()} en la seccion de Comprobante Extranjero no existe, favor de verificar");
                                this.IsValid = false;
                                break;
                            }
                        }
                        start++;
                    }
                    ProtectSheet();
                }
            }
            // Reaching here with IsValid true means every stage that ran passed. Any break above
            // leaves it false and leads to the generic message instead.
            if (this.IsValid)
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Filter = "Archivos Xml | *.xml",
                    DefaultExt = "xml",
                    FileName = $"{auxiliarFolios.Rfc}{auxiliarFolios.Ano}{auxiliarFolios.Mes}XF"
                };
                // Cancelling the dialog ends the method without saving and without any message.
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    xDocument.Save(saveFileDialog.FileName);
                    // The saved XML path is handed to Tools.Compress only after Save has written
                    // the file.
                    Tools.Compress(saveFileDialog.FileName, true);
                    MessageBox.Show("Su archivo fue correctamente generado...");
                    return;
                }
            }
            else
            {
                // This generic message follows any specific message already shown by a validator
                // or by the duplicate and missing-policy checks above.
                MessageBox.Show("Se encontraron errores al generar su archivo, favor de verificar.");
            }
        }
    }
}
