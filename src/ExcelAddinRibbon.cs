/*
 * Ties ribbon code to Excel workbook events so that edits on named accounting sheets get checked.
 * A save whose Keywords property reads as CE;MS sets IsContabilidad and switches the default save
 * format to the macro-enabled template. After that, activating a sheet stores it in the sheet
 * field, and for each listed sheet name its Change event is joined once. Each change unprotects
 * that sheet, gathers cells C8 to C10 as metadata, calls the *Cell method that ActiveDocument
 * picks, and protects the sheet again. Closing a workbook sets the default save format back to
 * .xlsx.
 */
using System;
using System.Collections.Generic;
using ExcelAddIn.Comun;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon : RibbonBase
    {
        #region Propiedades
        /// <summary>
        /// Gates Application_SheetActivate. It is cleared on ribbon load and set only when a save
        /// finds the CE;MS tag, so in this code tracking starts only after such a save.
        /// </summary>
        private bool IsContabilidad;
        private bool IsValid;
        /// <summary>
        /// The sheet last seen by Application_SheetActivate while tracking was on. NotifyChanges,
        /// Sheet_Change and the protect helpers all act on it, not on the sheet that raised an
        /// event.
        /// </summary>
        private dynamic sheet;
        private string xltPath;
        /// <summary>
        /// Selects the entry in Sheet_Change's handler table. A value with no entry there throws,
        /// and that catch ends the check.
        /// </summary>
        private Documents ActiveDocument;
        // Nothing sets these: while one is true, its sheet's next edit is not checked.
        private bool IsLastRow, IsLastRowBalanza, IsLastRowPoliza, IsLastRowTransaccion, IsLastRowCompraNacional,
            IsLastRowOtraCompraNacional, IsLastRowCompraExtranjera, IsLastRowCheque, IsLastRowTransferencia,
            IsLastRowOtroMetodoPago, IsLastRowAuxiliarCuentas, IsLastRowDetalleAuxiliarCuentas, IsLastRowAuxiliarFolios,
            IsLastRowComprobanteNacional, IsLastRowOtroComprobanteNacional, IsLastRowComprobanteExtranjero;
        // The sheets whose Change event NotifyChanges has joined already.
        private readonly List<Worksheet> notifiedSheets = new List<Worksheet>();

        /// <summary>The number of data rows of the active sheet, held in A1; one when A1 is empty.</summary>
        private int RowsNumberDetalleAuxiliarCuentas => sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());
        #endregion

        #region Métodos
        /// <summary>
        /// Protect is called with no password, so it works only if the sheet was protected the same
        /// way.
        /// </summary>
        private void ProtectSheet() => sheet.Protect();

        private void UnprotectSheet() => sheet.Unprotect();

        /// <summary>
        /// Joins the active sheet's Change event, once per sheet, so that each edit is checked.
        /// </summary>
        private void NotifyChanges()
        {
            // Converts the dynamic sheet to Worksheet so that it can go in the typed list and
            // expose the Change event.
            Worksheet worksheet = sheet;
            // Without this guard, each new activation would add another subscription, and every
            // edit would be checked once per activation.
            if (notifiedSheets.Contains(worksheet)) return;
            notifiedSheets.Add(worksheet);
            worksheet.Change += Sheet_Change;
        }

        /// <summary>
        /// Checks an edit with the *Cell method of ActiveDocument, handing it the header metadata
        /// and the active cell's address.
        /// </summary>
        private void Sheet_Change(Range Target)
        {
            try
            {
                // The sheet is unprotected first, so the handler can write to locked cells.
                UnprotectSheet();
                // Tools.GetValue reads these header cells from the stored sheet field, which can
                // differ from Target's worksheet.
                var metadata = new Dictionary<string, string>
                {
                    { "C8", Tools.GetValue("C8", sheet) },
                    { "C9", Tools.GetValue("C9", sheet) },
                    { "C10", Tools.GetValue("C10", sheet) }
                };
                // The table is rebuilt on every change event. Each of its sixteen Documents values
                // maps to one handler with the same signature.
                var handlers = new Dictionary<Documents, Action<Range, Dictionary<string, string>, string>>
                {
                    { Documents.Catalogo, CatalogCell },
                    { Documents.Poliza, PolizaCell },
                    { Documents.Balanza, BalanzaCell },
                    { Documents.Transaccion, TransaccionCell },
                    { Documents.CompraNacional, CompraNacionalCell },
                    { Documents.OtraCompraNacional, OtraCompraNacionalCell },
                    { Documents.CompraExtranjera, CompraExtranjeraCell },
                    { Documents.Cheque, ChequeCell },
                    { Documents.Transferencia, TransferenciaCell },
                    { Documents.OtroMetodoPago, OtroMetodoPagoCell },
                    { Documents.AuxiliarCuentas, AuxiliarCuentasCell },
                    { Documents.DetalleAuxiliarCuentas, DetalleAuxCell },
                    { Documents.AuxiliarFolios, AuxiliarFoliosCell },
                    { Documents.ComprobanteNacional, ComprobanteNacionalCell },
                    { Documents.OtroComprobanteNacional, OtroComprobanteNacionalCell },
                    { Documents.ComprobanteExtranjero, ComprobanteExtranjeroCell }
                };
                // The address passed is the application's active cell at the time the event runs,
                // which is not necessarily Target's address.
                handlers[ActiveDocument](Target, metadata, Globals.ThisAddIn.Application.ActiveCell.Address);
                ProtectSheet();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Eventos
        private void ExcelAddinRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            try
            {
                // Both flags start cleared, so no sheet is tracked until a save marks the
                // workbook.
                IsContabilidad = false;
                IsValid = false;
            }
            catch (Exception ex)
            {
            }
        }
        public void Application_WorkbookBeforeSave(Workbook Wb, bool SaveAsUI, ref bool Cancel)
        {
            try
            {
                // Keywords is read as a ';'-separated list; only a "CE;MS" style tag keeps the
                // template format and enables tracking. Any other tag, or none, saves as .xlsx.
                Globals.ThisAddIn.Application.DefaultSaveFormat = XlFileFormat.xlOpenXMLWorkbook;
                // For example, "CE; MS" splits into "CE" and " MS". A value with no ';' has no
                // index 1, and the catch then falls back to .xlsx.
                var keywords = Wb.BuiltinDocumentProperties("Keywords").Value.Split(';');

                // The first part is not trimmed, so " CE;MS" with a leading space does not match.
                if (keywords[0].ToString() == "CE")
                {
                    if (keywords[1].ToString().Trim() == "MS")
                    {
                        // DefaultSaveFormat is an application-wide setting, so it stays in effect
                        // for other workbooks until it is reset.
                        Globals.ThisAddIn.Application.DefaultSaveFormat = XlFileFormat.xlOpenXMLTemplateMacroEnabled;
                        IsContabilidad = true;
                        SuscribeEvents();
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.ThisAddIn.Application.DefaultSaveFormat = XlFileFormat.xlOpenXMLWorkbook;
            }
        }
        public void Application_WorkbookBeforeClose(Workbook Wb, ref bool Cancel)
        {
            // This resets the application-wide format, so the next workbook saved does not inherit
            // the template format.
            Globals.ThisAddIn.Application.DefaultSaveFormat = XlFileFormat.xlOpenXMLWorkbook;
        }
        public void Application_SheetActivate(Object Sh)
        {
            try
            {
                if (IsContabilidad == true)
                {
                    // The field is set for any sheet while tracking is on, even one whose name is
                    // not listed below.
                    sheet = Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;

                    // All sixteen listed names take the same step. Any other name leaves the sheet
                    // unsubscribed, but it is still stored in the field.
                    switch (sheet.Name.ToString())
                    {
                        case "Catálogo":
                            NotifyChanges();
                            break;
                        case "Póliza":
                            NotifyChanges();
                            break;
                        case "Balanza":
                            NotifyChanges();
                            break;
                        case "Transacción":
                            NotifyChanges();
                            break;
                        case "Compra Nacional":
                            NotifyChanges();
                            break;
                        case "Otra Compra Nacional":
                            NotifyChanges();
                            break;
                        case "Compra Extranjera":
                            NotifyChanges();
                            break;
                        case "Cheque":
                            NotifyChanges();
                            break;
                        case "Transferencia":
                            NotifyChanges();
                            break;
                        case "Otro Método Pago":
                            NotifyChanges();
                            break;
                        case "AuxiliarCuentas":
                            NotifyChanges();
                            break;
                        case "Detalle Aux":
                            NotifyChanges();
                            break;
                        case "AuxiliarFolios":
                            NotifyChanges();
                            break;
                        case "Comprobante Nacional":
                            NotifyChanges();
                            break;
                        case "Otro Comprobante Nacional":
                            NotifyChanges();
                            break;
                        case "Comprobante Extranjero":
                            NotifyChanges();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
