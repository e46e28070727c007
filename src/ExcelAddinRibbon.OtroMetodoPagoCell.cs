/*
 * Validates the row above an edited cell, after adding G8 and G9 to the metadata, unless the cell
 * is a fixed one or the last-row flag is set.
 */
namespace ExcelAddIn
{
    using Microsoft.Office.Tools.Ribbon;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Excel;

    public partial class ExcelAddinRibbon : RibbonBase
    {
        private void OtroMetodoPagoCell(Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            // The row number follows the last '$', so "$D$12" gives row 11.
            Range range = sheet.Range[Comun.Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1, "I", "B")];

            Array arr = (Array)range.Cells.Value;

            // Dictionary.Add throws if the key already exists, so the metadata passed in must not
            // yet hold G8 or G9.
            metadata.Add("G8", string.IsNullOrEmpty(Comun.Tools.GetValue("G8", sheet)) ? "0" : Comun.Tools.GetValue("G8", sheet));
            metadata.Add("G9", string.IsNullOrEmpty(Comun.Tools.GetValue("G9", sheet)) ? "0" : Comun.Tools.GetValue("G9", sheet));

            if (!(cellAddress == "$C$8" || cellAddress == "$C$9" || cellAddress == "$C$10" || cellAddress == "$G$8" || cellAddress == "$G$9" || cellAddress == "$G$10" || cellAddress == "$A$1" || IsLastRowOtroMetodoPago))
            {
                IsValid = Comun.Validators.ValidateOtroMetodoPago(arr, range, sheet, Comun.Tools.IsOptional(arr, 8, sheet), 8);
            }

            // Clearing the flag means it skips validation for one call only.
            IsLastRowOtroMetodoPago = false;
        }
    }
}
