/*
 * Validates a change to one cell of the accounts sheet and stores the result in IsValid. Edits in
 * C8:C10 or G8:G10 validate metadata, and other edits validate the row above the changed cell
 * against account values read from row 14.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelAddIn.Comun;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using System.IO.Compression;
using Microsoft.Office.Interop.Excel;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon
    {
        private void AuxiliarCuentasCell(Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            // For "$D$15", Split gives "15", so row 14 is used.
            Range multicel = sheet.Range[Tools.GetRange(
                    Convert.ToInt32(cellAddress.Split('$').Last()) - 1,
                    "E", "B")];

            var rangeValues = (Array)multicel.Cells.Value;

            List<string> cuentas = new List<string>();
            var row = 14;

            // A1 holds the number of account rows, and one row is read if it is empty, so A1 = 3
            // reads rows 14 to 16.
            int rowCount = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());
            for (int i = 1; i <= rowCount; i++)
            {
                Range range = this.sheet.Range[Tools.GetRange(row, "E", "B")];
                Array values = (Array)range.Cells.Value;

                // Value arrays are 1-based, so (1, 1) is the first cell, and empty cells become
                // empty strings.
                cuentas.Add(values.GetValue(1, 1) == null ? string.Empty : values.GetValue(1, 1).ToString());
                row++;
            }

            // Dictionary.Add throws if metadata already holds these keys, and blank cells are
            // stored as "0".
            metadata.Add("G8", !string.IsNullOrEmpty(Tools.GetValue("G8", sheet)) ? Tools.GetValue("G8", sheet) : "0");
            metadata.Add("G9", !string.IsNullOrEmpty(Tools.GetValue("G9", sheet)) ? Tools.GetValue("G9", sheet) : "0");
            metadata.Add("G10", !string.IsNullOrEmpty(Tools.GetValue("G10", sheet)) ? Tools.GetValue("G10", sheet) : "0");
            if (cellAddress == "$C$8" || cellAddress == "$C$9" || cellAddress == "$C$10" || cellAddress == "$G$8" || cellAddress == "$G$9" || cellAddress == "$G$10")
            {
                IsValid = Validators.ValidateMetadata(metadata, Documents.AuxiliarCuentas, sheet);
            }
            else if (cellAddress != "$A$1" && !IsLastRowAuxiliarCuentas)
            {
                IsValid = Validators.ValidateAuxiliarCuentas(rangeValues, multicel, sheet, cuentas, false);
            }
            // The flag is cleared on every call, so it skips row validation only once.
            IsLastRowAuxiliarCuentas = false;
        }
    }
}
