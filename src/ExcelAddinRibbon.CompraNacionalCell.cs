/*
 * Records G8 and G9 in the caller's metadata, then validates the range for the row above the
 * changed cell, except for the listed fixed cells or when the last-row flag is set; that flag is
 * cleared after every call.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon : RibbonBase
    {
        private void CompraNacionalCell(Microsoft.Office.Interop.Excel.Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            // The row is the text after the last '$', so "$C$12" gives row 12 and GetRange
            // receives 11.
            Range cells = sheet.Range[Comun.Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1, "G", "B")];
            Array values = (Array)cells.Cells.Value;
            // Add throws if the dictionary already holds "G8" or "G9", so each call needs a fresh
            // dictionary.
            metadata.Add("G8", string.IsNullOrEmpty(Comun.Tools.GetValue("G8", sheet)) ? "0" : Comun.Tools.GetValue("G8", sheet));
            metadata.Add("G9", string.IsNullOrEmpty(Comun.Tools.GetValue("G9", sheet)) ? "0" : Comun.Tools.GetValue("G9", sheet));
            // When skipped, IsValid keeps its previous value.
            if (cellAddress != "$C$8" && cellAddress != "$C$9" && cellAddress != "$C$10"
                && cellAddress != "$G$8" && cellAddress != "$G$9" && cellAddress != "$G$10" && cellAddress != "$A$1" && !IsLastRowCompraNacional)
            {
                IsValid = Comun.Validators.ValidateCompraNacional(values, cells, sheet, Comun.Tools.IsOptional(values, 6, sheet), 6);
            }

            // Clearing the flag means it suppresses validation for one call only.
            IsLastRowCompraNacional = false;
        }

    }
}
