/*
 * Reads the row block for a changed cell, copies the G8–G10 values into the caller's metadata and
 * validates the row unless the cell is a fixed header cell or the last-row flag is set, which is
 * then cleared so it skips only one validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using excel = Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Tools.Excel;
using OfficeCore = Microsoft.Office.Core;
using System.Resources;
using System.Data;

using System.IO.Compression;
using System.Drawing.Drawing2D;
using Microsoft.Office.Interop.Excel;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon : RibbonBase
    {

        private void ComprobanteNacionalCell(excel.Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            // The row number comes from the absolute address: "$D$15" splits into "", "D", "15",
            // giving 14 for GetRange; an address without '$' makes Convert.ToInt32 throw.
            Microsoft.Office.Interop.Excel.Range dataRows = sheet.Range[Comun.Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1, "H", "B")];
            var dataArray = (System.Array)dataRows.Cells.Value;
            // Empty cells are stored as "0"; Dictionary.Add throws if metadata already holds that
            // key.
            metadata.Add("G8", (string.IsNullOrEmpty(Comun.Tools.GetValue("G8", sheet)) ? "0" : Comun.Tools.GetValue("G8", sheet)));
            metadata.Add("G9", (string.IsNullOrEmpty(Comun.Tools.GetValue("G9", sheet)) ? "0" : Comun.Tools.GetValue("G9", sheet)));
            metadata.Add("G10", (string.IsNullOrEmpty(Comun.Tools.GetValue("G10", sheet)) ? "0" : Comun.Tools.GetValue("G10", sheet)));
            if (cellAddress != "$C$8" && cellAddress != "$C$9" && cellAddress != "$C$10" && cellAddress != "$G$8" && cellAddress != "$G$9" && cellAddress != "$G$10" && cellAddress != "$A$1" && !IsLastRowComprobanteNacional)
                IsValid = Comun.Validators.ValidateComprobanteNacional(dataArray, dataRows, sheet, Comun.Tools.IsOptional(dataArray, 7, sheet), 7);
            IsLastRowComprobanteNacional = false;
        }
    }
}
