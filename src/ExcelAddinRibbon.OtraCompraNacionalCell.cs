/*
 * Reads the values of a range built from the edited cell's row, adds G8 and G9 to the caller's
 * metadata (using "0" when empty), and validates that range unless the cell is one of the listed
 * fixed cells or the last-row flag is set, then clears that flag.
 */
using ExcelAddIn.Comun;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon
    {
        private void OtraCompraNacionalCell(Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            // For "$D$12", splitting on '$' leaves "12", so row 11 is passed with columns "H" and
            // "B".
            Range otraCompraNacional = sheet.Range[Comun.Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last())-1, "H", "B")];

            Array rangesOtraCompraNacional = (Array)otraCompraNacional.Cells.Value;

            // Dictionary.Add throws if "G8" or "G9" is already present, so the caller must pass
            // metadata without them.
            metadata.Add("G8", string.IsNullOrEmpty(Comun.Tools.GetValue("G8", sheet)) ? "0" : Comun.Tools.GetValue("G8", sheet));

            metadata.Add("G9", string.IsNullOrEmpty(Comun.Tools.GetValue("G9", sheet)) ? "0" : Comun.Tools.GetValue("G9", sheet));

            if (cellAddress != "$C$8" && cellAddress != "$C$9" && cellAddress != "$C$10" && cellAddress != "$G$8" && cellAddress != "$G$9" && cellAddress != "$G$10" && cellAddress != "$A$1"
                && !IsLastRowOtraCompraNacional)
            {
                IsValid = Validators.ValidateOtraCompraNacional(rangesOtraCompraNacional, otraCompraNacional, sheet, Comun.Tools.IsOptional(rangesOtraCompraNacional, 7, sheet), 7);
            }

            // Cleared on every call, so a set flag skips validation only once.
            IsLastRowOtraCompraNacional = false;
        }
    }
}
