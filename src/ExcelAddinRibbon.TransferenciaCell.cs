/*
 * Reads the row of values for an edited cell, stores G8 and G9 in the metadata, and validates that
 * row unless the cell is a fixed header address or the last-row flag is set.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO.Compression;
using System.Runtime.CompilerServices;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon
    {
        private void TransferenciaCell(Range Target, Dictionary<string, string> metadata, string cellAddress)
        {

            // The row comes from the text after the last '$' minus one, so "$D$15" gives 14.
            Range transferencia = sheet.Range[Comun.Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1, "N", "B")];
            Array values = (Array)transferencia.Cells.Value;

            // A blank G8 or G9 is stored as "0", and Add throws if either key is already in
            // metadata.
            metadata.Add("G8", string.IsNullOrEmpty(Comun.Tools.GetValue("G8", sheet)) ? "0" : Comun.Tools.GetValue("G8", sheet));
            metadata.Add("G9", string.IsNullOrEmpty(Comun.Tools.GetValue("G9", sheet)) ? "0" : Comun.Tools.GetValue("G9", sheet));
            
            if (cellAddress != "$C$8" && cellAddress != "$C$9" && cellAddress != "$C$10" && cellAddress != "$G$8" && cellAddress != "$G$9" && cellAddress != "$G$10" && cellAddress != "$A$1" && IsLastRowTransferencia == false)
                IsValid = Comun.Validators.ValidateTransferencia(values, transferencia, sheet, Comun.Tools.IsOptional(values, 13, sheet), 13);

            // The flag is reset here, so a set flag skips validation for one call only.
            IsLastRowTransferencia = false;
        }
    }
}
