using System;
using System.Collections.Generic;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;
using MSForms = System.Windows.Forms;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using ExcelAddIn.Comun;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon
    {
        #region EVENTOS_TARGET

        private void CatalogCell(Excel.Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            var cuentas = new List<string>();

            // The row number is the text after the last '$', minus one, so "$C$15" gives 14. A
            // cellAddress with no '$' row part makes int.Parse throw.
            var row = int.Parse(cellAddress.Split('$').Last()) - 1;

            Excel.Range selectedRow = sheet.Range[Tools.GetRange(row, "G", "B")];

            var rowValues = (Array)selectedRow.Cells.Value;

            int listRow = 14;
            // A1 holds how many rows to read, defaulting to 1 when empty; non-numeric text
            // makes Convert.ToInt32 throw.
            int rowCount = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());

            for (int i = 1; i <= rowCount; i++)
            {
                Excel.Range range = sheet.Range[Tools.GetRange(listRow, "G", "B")];
                var values = (Array)range.Cells.Value;
                // Takes column index 2 of row 1 of each row's values; an empty cell is
                // stored as an empty string so the list keeps one entry per row.
                cuentas.Add(values.GetValue(1, 2) == null ? string.Empty : values.GetValue(1, 2).ToString());
                listRow++;
            }

            if (cellAddress == "$C$8" || cellAddress == "$C$9" || cellAddress == "$C$10")
                IsValid = Validators.ValidateMetadata(metadata, Documents.Catalogo, sheet);
            else if (cellAddress != "$A$1" && this.IsLastRow == false)
                IsValid = Validators.ValidateCatalog(rowValues, selectedRow, sheet, cuentas, false);

            // IsLastRow is reset on every call, so it suppresses catalog validation for at most
            // one change.
            this.IsLastRow = false;
        }
        #endregion
    }
}
