/*
 * Validates an edit on the balanza sheet: it reads the row above the edited cell, adds G8 and G9
 * to the metadata, and collects the first value of each captured row from row 14. Header cells go
 * to metadata validation; other cells, except A1 or while IsLastRowBalanza is set, go to row
 * validation.
 */
#region Usings
using ExcelAddIn.Comun;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
#endregion

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon
    {

        //BALANZA
        private void BalanzaCell(Excel.Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            // The row number is the text after the last '$', so "$D$20" yields 20 and the scope is
            // built for row 19.
            Excel.Range cellScope = sheet.Range[Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1, "F", "B")];
            var arrCellScope = (Array)cellScope.Cells.Value;
            var listDataCaptured = new List<string>();
            // Add throws if the key already exists, so the caller's dictionary must not yet hold
            // G8 or G9; blank cells are stored as "0".
            metadata.Add("G8", string.IsNullOrEmpty(Tools.GetValue("G8", sheet)) ? "0" : Tools.GetValue("G8", sheet));
            metadata.Add("G9", string.IsNullOrEmpty(Tools.GetValue("G9", sheet)) ? "0" : Tools.GetValue("G9", sheet));

            var rowScope = 14;
            // A1 holds how many rows to read; when it is empty, only row 14 is read.
            int countOfRows = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());
            for (var i = 1; i <= countOfRows; i++) //finds the total number of validated rows of balanza
            {
                Excel.Range addressScope = sheet.Range[Tools.GetRange(rowScope, "F", "B")];
                Array arrScope = (Array)addressScope.Cells.Value;
                // Empty cells are kept as empty strings, so the list has one entry per row read.
                listDataCaptured.Add(arrScope.GetValue(1, 1) == null ? string.Empty : arrScope.GetValue(1, 1).ToString());
                rowScope += 1;
            }
            if (cellAddress == "$C$8" || cellAddress == "$C$9" || cellAddress == "$C$10" || cellAddress == "$G$8" || cellAddress == "$G$9")
            {
                IsValid = Validators.ValidateMetadata(metadata, Documents.Balanza, sheet);
            }
            else if (cellAddress != "$A$1" && !IsLastRowBalanza){
                IsValid = Validators.ValidateBalanza(arrCellScope, cellScope, sheet, listDataCaptured, false);
            }
            // The flag is cleared on every call, so it suppresses row validation only once.
            IsLastRowBalanza = false;
        }
    }
}
