/*
 * Reads the row before the edited cell on the active sheet, records G8 and G9 in the metadata, and
 * validates that row unless the edit hit a fixed cell or the last-row flag is set.
 */
using ExcelAddIn.Comun;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using Win = System.Windows.Forms;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon : RibbonBase
    {
        private void CompraExtranjeraCell(Excel.Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            // The row number is the text after the last '$' minus one, so "$C$12" gives 11.
            Excel.Range validationCells = sheet.Range[Comun.Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1, "G", "B")];
            Array values = (Array)validationCells.Cells.Value;

            //Harcoded ranges
            metadata.Add("G8", string.IsNullOrEmpty(Comun.Tools.GetValue("G8", sheet)) ? "0" : Comun.Tools.GetValue("G8", sheet));
            // Blank G8 or G9 becomes "0", and Dictionary.Add throws if either key is already in
            // metadata.
            metadata.Add("G9", string.IsNullOrEmpty(Comun.Tools.GetValue("G9", sheet)) ? "0" : Comun.Tools.GetValue("G9", sheet));

            if (cellAddress != "$C$8" && cellAddress != "$C$9" && cellAddress != "$C$10" &&
                cellAddress != "$G$8" && cellAddress != "$G$9" && cellAddress != "$G$10" && 
                cellAddress != "$A$1" && !IsLastRowCompraExtranjera)
            {
                this.IsValid = Validators.ValidateCompraExtranjera(values, validationCells, sheet, Comun.Tools.IsOptional(values, 6, sheet), 6);
            }

            // Clearing the flag limits a skip to the single call that follows its setting.
            IsLastRowCompraExtranjera = false;
        }
    }
}
