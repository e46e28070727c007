/*
 * Routes two actions by the active worksheet's exact name. GenerateXml picks one of five generator
 * methods for the current sheet. Application_SheetSelectionChange, when IsContabilidad is true,
 * calls SuscribeEvents, which sets ActiveDocument for the sheet and calls NotifyChanges. Both
 * paths first store the active sheet in the shared sheet field, then do their work between
 * UnprotectSheet and ProtectSheet. Names are matched by exact string equality, so accents, spaces
 * and case must agree with the tab name.
 */
using Office = Microsoft.Office.Core;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using ExcelAddIn.Comun;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon
    {
        /// <summary>
        /// The active-sheet lookup and UnprotectSheet sit outside the try, so an exception from
        /// them is not caught here. An exception from a generator is shown in a message box, and
        /// ProtectSheet still runs afterward.
        /// </summary>
        private void GenerateXml()
        {
            sheet = Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;
            string sheetName = sheet.Name.ToString();

            UnprotectSheet();
            try
            {
                // Only these five names produce a document, and each generator runs while the
                // sheet is unprotected. For example, a tab named "Catalogo" without the accent
                // falls to the default branch.
                switch (sheetName)
                {
                    case "Catálogo":
                        GenerateCatalogo();
                        break;
                    case "Póliza":
                        GeneratePoliza();
                        break;
                    case "Balanza":
                        GenerateBalanza();
                        break;
                    case "AuxiliarCuentas":
                        GenerateAuxiliarCuentas();
                        break;
                    case "AuxiliarFolios":
                        GenerateAuxiliarFolios();
                        break;
                    default:
                        // The labels listed here are descriptive and differ from the tab names the
                        // cases compare against. On this path the sheet is still unprotected and
                        // then protected again.
                        MessageBox.Show(
                            $"Favor de seleccionar la hoja con la cual quiere generar un documento: " +
                            $"{Environment.NewLine}{"       "}1) Catálogo de Cuentas" +
                            $"{Environment.NewLine}{"       "}2) Balanza de Comprobación" +
                            $"{Environment.NewLine}{"       "}3) Póliza" +
                            $"{Environment.NewLine}{"       "}4) Auxiliar Cuentas" +
                            $"{Environment.NewLine}{"       "}5) Auxiliar Folios");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Reports the message and stack trace instead of rethrowing, so execution
                // continues to ProtectSheet.
                MessageBox.Show($"Se encontro el siguiente error: {ex.Message} en: {ex.StackTrace}");
            }
            ProtectSheet();
        }

        /// <summary>
        /// Runs on each selection change. Its parameters are not read, and SuscribeEvents fetches
        /// the active sheet again itself. Every exception is discarded, so a failure shows no
        /// message.
        /// </summary>
        public void Application_SheetSelectionChange(object Sh, Excel.Range Target)
        {
            try
            {
                if (IsContabilidad) SuscribeEvents();
            }
            catch (Exception)
            {
            }
        }

        private void SuscribeEvents()
        {
            sheet = Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;

            // Each recognised name follows the same order: unprotect, assign ActiveDocument, call
            // NotifyChanges so it sees the new value, then protect. A name that matches no case
            // changes nothing, so ActiveDocument keeps its previous value and no protection call
            // is made.
            switch (sheet.Name.ToString())
            {
                case "Catálogo":
                    UnprotectSheet();
                    ActiveDocument = Documents.Catalogo;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "Póliza":
                    UnprotectSheet();
                    ActiveDocument = Documents.Poliza;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "Balanza":
                    UnprotectSheet();
                    ActiveDocument = Documents.Balanza;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                // This and the other payment and voucher sheets can become ActiveDocument but have
                // no case in GenerateXml. Generating from them therefore shows the sheet-selection
                // message.
                case "Transacción":
                    UnprotectSheet();
                    ActiveDocument = Documents.Transaccion;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "Compra Nacional":
                    UnprotectSheet();
                    ActiveDocument = Documents.CompraNacional;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "Otra Compra Nacional":
                    UnprotectSheet();
                    ActiveDocument = Documents.OtraCompraNacional;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "Compra Extranjera":
                    UnprotectSheet();
                    ActiveDocument = Documents.CompraExtranjera;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "Cheque":
                    UnprotectSheet();
                    ActiveDocument = Documents.Cheque;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "Transferencia":
                    UnprotectSheet();
                    ActiveDocument = Documents.Transferencia;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "Otro Método Pago":
                    UnprotectSheet();
                    ActiveDocument = Documents.OtroMetodoPago;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "AuxiliarCuentas":
                    UnprotectSheet();
                    ActiveDocument = Documents.AuxiliarCuentas;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "Detalle Aux":
                    UnprotectSheet();
                    ActiveDocument = Documents.DetalleAuxiliarCuentas;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "AuxiliarFolios":
                    UnprotectSheet();
                    ActiveDocument = Documents.AuxiliarFolios;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "Comprobante Nacional":
                    UnprotectSheet();
                    ActiveDocument = Documents.ComprobanteNacional;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                case "Otro Comprobante Nacional":
                    UnprotectSheet();
                    ActiveDocument = Documents.OtroComprobanteNacional;
                    NotifyChanges();
                    ProtectSheet();
                    break;
                // This is the last mapping. A new sheet needs a case here, and also a matching
                // case in GenerateXml if it should generate output.
                case "Comprobante Extranjero":
                    UnprotectSheet();
                    ActiveDocument = Documents.ComprobanteExtranjero;
                    NotifyChanges();
                    ProtectSheet();
                    break;
            }
        }
    }
}
