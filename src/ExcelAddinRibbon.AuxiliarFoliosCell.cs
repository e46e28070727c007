/*
 * Validates a cell edit on the auxiliary folios sheet. It collects the first value of each data
 * row, starting at row 14, and reads the row just above the edited cell. It fills G8 to G10 into
 * the metadata, using "0" when a cell is empty. It then sends header edits to metadata validation
 * and other edits to row validation, storing the result in IsValid.
 */
namespace ExcelAddIn
{
    using Comun;

    using Excel = Microsoft.Office.Interop.Excel;
    using Microsoft.Office.Interop.Excel;
    using Microsoft.Office.Tools.Excel;
    using Microsoft.Office.Tools.Ribbon;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Imaging;
    using System.Linq;

    public partial class ExcelAddinRibbon
    {
        #region AuxiliarFolios
        private void AuxiliarFoliosCell(Excel.Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            List<string> polizas = new List<string>();
            int startRow = 14;

            // A1 holds how many rows to collect, and an empty A1 counts as 1.
            int rowCount = sheet.Range["A1"].Value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].Value.ToString());
            for (int i = 1; i <= rowCount; i++)
            {
                var rowRange = (Excel.Range)sheet.Range[Tools.GetRange(startRow, "C", "B")];
                var values = (Array)rowRange.Cells.Value;
                polizas.Add(values.GetValue(1, 1) == null ? string.Empty : values.GetValue(1, 1).ToString());
                startRow += 1;
            }

            // The row comes from the text after the last '$', minus one, so "$C$20" reads row 19.
            Excel.Range range = sheet.Range[Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1, "C", "B")];
            Array rowValues = (Array)range.Cells.Value;
            // Add throws if the key already exists, so the caller's dictionary must not yet
            // contain G8, G9 or G10.
            metadata.Add("G8", string.IsNullOrEmpty(Tools.GetValue("G8", sheet)) ? "0" : Tools.GetValue("G8", sheet));
            metadata.Add("G9", string.IsNullOrEmpty(Tools.GetValue("G9", sheet)) ? "0" : Tools.GetValue("G9", sheet));
            metadata.Add("G10", string.IsNullOrEmpty(Tools.GetValue("G10", sheet)) ? "0" : Tools.GetValue("G10", sheet));
            if (cellAddress == "$C$8" || cellAddress == "$C$9" || cellAddress == "$C$10" || cellAddress == "$G$8" || cellAddress == "$G$9" || cellAddress == "$G$10")
            {
                this.IsValid = Validators.ValidateMetadata(metadata, Documents.AuxiliarFolios, sheet);
            }
            else if (cellAddress != "$A$1" && !IsLastRowAuxiliarFolios)
            {
                this.IsValid = Validators.ValidateAuxiliarFolios(rowValues, range, sheet, polizas, false);
            }

            // The flag is cleared after each call, so it only skips row validation for one edit.
            IsLastRowAuxiliarFolios = false;
        }
        #endregion
    }
}
