using System;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon : RibbonBase
    {
        #region Eventos
        private void ExcelAddinRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            try
            {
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
                // Keywords is read as a ';'-separated list; a workbook with no Keywords, or with
                // only one entry, throws here and the catch below resets the save format, so only
                // a "CE;MS" style tag enables tracking.
                var keywords = Wb.BuiltinDocumentProperties("Keywords").Value.Split(';');

                if (keywords[0].ToString() == "CE")
                {
                    // Only the second entry is trimmed, so "CE; MS" matches but " CE;MS" does not.
                    if (keywords[1].ToString().Trim() == "MS")
                    {
                        Globals.ThisAddIn.Application.DefaultSaveFormat = XlFileFormat.xlOpenXMLTemplateMacroEnabled;
                        IsContabilidad = true;
                        // This runs on every save of a tagged workbook, not only the first, so
                        // SuscribeEvents is reached repeatedly.
                        SuscribeEvents();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure reading the tag falls back to the ordinary .xlsx format, so an
                // untagged workbook never keeps the template format left by an earlier one.
                Globals.ThisAddIn.Application.DefaultSaveFormat = XlFileFormat.xlOpenXMLWorkbook;
            }
        }
        public void Application_WorkbookBeforeClose(Workbook Wb, ref bool Cancel)
        {
            // The save format is application-wide, so closing any workbook, tagged or not,
            // restores the ordinary workbook format.
            Globals.ThisAddIn.Application.DefaultSaveFormat = XlFileFormat.xlOpenXMLWorkbook;
        }
        public void Application_SheetActivate(Object Sh)
        {
            try
            {
                // Sheet changes are ignored until a tagged workbook has been saved in this
                // session; IsContabilidad is never set back to false after that.
                if (IsContabilidad == true)
                {
                    sheet = Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;

                    // Sheet names must match exactly, including accents and spaces; any other
                    // sheet leaves the ribbon state untouched.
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
