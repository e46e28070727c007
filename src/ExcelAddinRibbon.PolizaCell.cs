using ExcelAddIn.Comun;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon
    {
        /// <summary>
        /// Collects the NumUnIdenPol of every entry line, then validates either the header
        /// (C8:C10, G8:G10) or the line above the edited cell; IsValid keeps the result and
        /// IsLastRowPoliza is cleared on every call.
        /// </summary>
        private void PolizaCell(Microsoft.Office.Interop.Excel.Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            // Fetch polizas (rows 14+)
            List<string> polizas = new List<string>();
            int row = 14;
            // A1 holds the entry line count; when empty, one line is read.
            int rowCount = sheet.Range["A1"].value != null ? Convert.ToInt32(sheet.Range["A1"].value.ToString()) : 1;
            for (int n = 1; n <= rowCount; n++)
            {
                Microsoft.Office.Interop.Excel.Range range = sheet.Range[Comun.Tools.GetRange(row, "D", "B")];
                Array values = (Array)range.Cells.Value;
                // Empty NumUnIdenPol cells are stored as an empty string so the list keeps one
                // item per line.
                polizas.Add(values.GetValue(1, 1)?.ToString() ?? string.Empty);
                row++;
            }

            // Row above the edited cell
            Microsoft.Office.Interop.Excel.Range cellToValidate = sheet.Range[Comun.Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1, "D", "B")];
            Array cellData = (Array)cellToValidate.Cells.Value;
            // The header values G8 to G10 are added as keys, so metadata must not already contain
            // them or Add throws.
            metadata.Add("G8", String.IsNullOrEmpty(Comun.Tools.GetValue("G8", sheet)) ? "" : Comun.Tools.GetValue("G8", sheet));
            metadata.Add("G9", String.IsNullOrEmpty(Comun.Tools.GetValue("G9", sheet)) ? "" : Comun.Tools.GetValue("G9", sheet));
            metadata.Add("G10", String.IsNullOrEmpty(Comun.Tools.GetValue("G10", sheet)) ? "" : Comun.Tools.GetValue("G10", sheet));
            if (cellAddress == "$C$8" || cellAddress == "$C$9" || cellAddress == "$C$10" || cellAddress == "$G$8" || cellAddress == "$G$9" || cellAddress == "$G$10")
                IsValid = Validators.ValidateMetadata(metadata, Documents.Poliza, sheet);
            else if (cellAddress != "$A$1" && !IsLastRowPoliza) // Poliza cell update
                IsValid = Validators.ValidatePoliza(cellData, cellToValidate, sheet, polizas, false);
            // The flag is cleared even when no validation ran, so it holds for one call only.
            IsLastRowPoliza = false;
        }
    }
}
