/*
 * Handles an edit on the transaction sheet: it gathers the policy and account values of each
 * listed row, reads the row numbered one less than the edited cell's, and stores G8 and G9 in the
 * metadata. Unless a header cell or A1 changed or the last-row flag is set, it validates that row
 * into IsValid.
 */
using ExcelAddIn.Comun;
using Excel = Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Linq;
using System;
using Microsoft.Office.Tools.Ribbon;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon : RibbonBase
    {
        private void TransaccionCell(Excel.Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            List<Transaccion> transacciones = new List<Transaccion>();
            int row = 14;
            
            // A1 gives the row count, and an empty A1 still reads one row.
            for (int i = 1; i <= (sheet.Range["A1"].Value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].Value.ToString())); i++)
            {
                // Excel returns a 1-based two-dimensional array, hence the GetValue(1, 1) and
                // GetValue(1, 2) calls, with blanks turned into empty strings.
                var transaccion = sheet.Range[Tools.GetRange(row, "H", "B")].Cells.Value as Array;

                transacciones.Add(new Transaccion() {
                    NumPoliza = transaccion.GetValue(1,1) == null ? string.Empty : transaccion.GetValue(1, 1).ToString(),
                    NumCta = transaccion.GetValue(1, 2) == null ? string.Empty : transaccion.GetValue(1, 2).ToString()
                });
                row++;
            }

            // Takes the text after the last '$', so "$C$15" gives 15, minus one is 14.
            Excel.Range currentRow = sheet.Range[Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last())-1, "H", "B")];

            var range = currentRow.Cells.Value as Array;
            
            // Dictionary.Add throws on a duplicate key, so metadata must not already hold G8 or
            // G9.
            metadata.Add("G8", string.IsNullOrEmpty(Tools.GetValue("G8", sheet)) ? "0" : Tools.GetValue("G8", sheet));
            metadata.Add("G9", string.IsNullOrEmpty(Tools.GetValue("G9", sheet)) ? "0" : Tools.GetValue("G9", sheet));

            if ((cellAddress != "$C$8" && cellAddress != "$C$9" && cellAddress != "$C$10" && 
                cellAddress != "$G$8" && cellAddress != "$G$9" && cellAddress != "$G$10" && 
                cellAddress != "$A$1") && !IsLastRowTransaccion)
                IsValid = Validators.ValidateTransaccion(range, currentRow, sheet, transacciones, false);

            // The flag is cleared so that it skips validation for one call only.
            IsLastRowTransaccion = false;
        }
    }
}
