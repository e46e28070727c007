/*
 * Gathers the detail rows of the sheet in `sheet`, adds header cells G8–G10 to the caller's
 * metadata, and checks the row above the edited cell with
 * `Validators.ValidateDetalleAuxiliarCuentas`, storing the result in `IsValid`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelAddIn.Comun;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using System.Windows.Forms;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon : RibbonBase
    {
        private void DetalleAuxCell(Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            var polizas = new List<string>();
            int irow = 14; // Primera fila donde esta el primer registro

            // Reads `RowsNumberDetalleAuxiliarCuentas` rows from row 14 on, keeping each row's
            // third value, or an empty string when null; with a count of 3, rows 14, 15 and 16 are
            // read.
            for (int i = 1; i <= RowsNumberDetalleAuxiliarCuentas; i++) {
                Range range = sheet.Range[Tools.GetRange(irow, "G", "B")];
                Array rowValues = (Array)range.Cells.Value;
                polizas.Add(rowValues.GetValue(1, 3) == null ? string.Empty : rowValues.GetValue(1, 3).ToString());
                irow++;
            }

            // The row is the number after the last '$', minus one, so "$D$20" gives row 19.
            Range lastregister = sheet.Range[Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1,
                "G", "B")];
            Array values = (Array)lastregister.Cells.Value;

            // `Dictionary.Add` throws if the key already exists, so `metadata` must not yet hold
            // G8, G9 or G10; blank cells become "0".
            metadata.Add("G8",
                !string.IsNullOrEmpty(Tools.GetValue("G8", sheet)) ? Tools.GetValue("G8", sheet) : "0");

            metadata.Add("G9",
                !string.IsNullOrEmpty(Tools.GetValue("G9", sheet)) ? Tools.GetValue("G9", sheet) : "0");

            metadata.Add("G10",
                !string.IsNullOrEmpty(Tools.GetValue("G10", sheet)) ? Tools.GetValue("G10", sheet) : "0");

            if (cellAddress != "$C$8" && cellAddress != "$C$9" &&
                cellAddress != "$C$10" && cellAddress != "$G$8" &&
                cellAddress != "$G$9" && cellAddress != "$G$10" &&
                cellAddress != "$A$1" && !IsLastRowDetalleAuxiliarCuentas)
                IsValid = Validators.ValidateDetalleAuxiliarCuentas(values, lastregister, sheet, polizas, false);
            // The flag is cleared on every call, so it only skips one validation.
            IsLastRowDetalleAuxiliarCuentas = false;
        }
    }
}
