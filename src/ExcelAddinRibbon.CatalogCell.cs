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
            var dataValidationList = new List<string>();

            // The row number is the text after the last '$', minus one, so "$C$15" gives 14. A
            // cellAddress with no '$' row part makes int.Parse throw.
            var row = int.Parse(cellAddress.Split('$').Last()) - 1;

            Excel.Range selectedRow = sheet.Range[Tools.GetRange(row, "G", "B")];

            object header = selectedRow.Cells.Value;

            var dataHeaders = (Array)header;

            int headerRow = 14;
            // A1 holds how many header rows to read, defaulting to 1 when empty; non-numeric text
            // makes Convert.ToInt32 throw.
            int columnCount = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());

            for (int i = 1; i <= columnCount; i++)
            {
                Excel.Range headerRange = sheet.Range[Tools.GetRange(headerRow, "G", "B")];
                var headerValues = (Array)headerRange.Cells.Value;
                // Takes column index 2 of row 1 of each header row's values; an empty cell is
                // stored as an empty string so the list keeps one entry per row.
                dataValidationList.Add(headerValues.GetValue(1, 2) == null ? string.Empty : headerValues.GetValue(1, 2).ToString());
                headerRow++;
            }

            if (cellAddress == "$C$8" || cellAddress == "$C$9" || cellAddress == "$C$10")
                IsValid = Validators.ValidateMetadata(metadata, Documents.Catalogo, sheet);
            else if (cellAddress != "$A$1" && this.IsLastRow == false)
                IsValid = Validators.ValidateCatalog(dataHeaders, selectedRow, sheet, dataValidationList, false);

            // IsLastRow is reset on every call, so it suppresses catalog validation for at most
            // one change.
            this.IsLastRow = false;
        }
        #endregion
    }
}
