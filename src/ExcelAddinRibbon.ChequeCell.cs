/*
 * Validates a cheque row in the sheet when a cell changes: it reads the row's values, records G8
 * and G9 into the metadata, and updates IsValid unless a header cell changed or IsLastRowCheque is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using ExcelAddIn.Comun;
using System.Windows.Forms;
using static ExcelAddIn.Comun.Tools;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon 
    {
        private void ChequeCell(Excel.Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            // The row number is the text after the last '$', minus one; for "$D$15" that gives 14.
            Excel.Range fila = sheet.Range[GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1, "L", "B")];


            Array cellValues = fila.Cells.Value;

            // Dictionary.Add throws if "G8" is already in metadata; empty values become "0".
            metadata.Add("G8", string.IsNullOrEmpty(GetValue("G8", sheet)) ? "0" : GetValue("G8", sheet));
            metadata.Add("G9", string.IsNullOrEmpty(GetValue("G9", sheet)) ? "0" : GetValue("G9", sheet));

            if (cellAddress != "$C$8" &&
                    cellAddress != "$C$9" &&
                    cellAddress != "$C$10" && cellAddress != "$G$8" && cellAddress != "$G$9" && cellAddress != "$G$10"
                    && cellAddress != "$A$1" && !IsLastRowCheque)
            {
                IsValid = Validators.ValidateCheque(cellValues, fila, sheet, Tools.IsOptional(cellValues, 11, sheet), 11);
           
            }

            // Resetting the flag means it skips validation for only one call.
            IsLastRowCheque = false;
        }
    }
}
