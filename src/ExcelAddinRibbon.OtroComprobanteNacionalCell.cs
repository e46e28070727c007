/*
 * Records the G8–G10 header values into the caller's metadata dictionary, then validates the table
 * row of the edited cell address unless that address is a header cell or the row is flagged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using System.Xml.Serialization;
using ExcelAddIn.Comun;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon
    {

        private void OtroComprobanteNacionalCell(Microsoft.Office.Interop.Excel.Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            // The row number is the text after the last '$', so "$D$15" gives 15, and 14 is passed
            // to Tools.GetRange.
            Range r = sheet.Range[Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1, "I", "B")];

            Array data = (Array)r.Cells.Value;
            // Empty header cells are stored as "0", and Dictionary.Add throws on keys already
            // present.
            metadata.Add("G8", (string.IsNullOrEmpty(Tools.GetValue("G8", sheet))) ? "0" : Tools.GetValue("G8", sheet));
            metadata.Add("G9", (string.IsNullOrEmpty(Tools.GetValue("G9", sheet))) ? "0" : Tools.GetValue("G9", sheet));
            metadata.Add("G10", (string.IsNullOrEmpty(Tools.GetValue("G10", sheet))) ? "0" : Tools.GetValue("G10", sheet));

            if (cellAddress != "$C$8" && cellAddress != "$C$9" && cellAddress != "$C$10" && cellAddress != "$G$8" && cellAddress != "$G$9" && cellAddress != "$G$10" && cellAddress != "$A$1" && !IsLastRowOtroComprobanteNacional)
            {
                IsValid = Validators.ValidateOtroComprobanteNacional(data, r, sheet, Tools.IsOptional(data, 8, sheet), 8);
            }
            // The flag resets on every call, so it skips validation only once.
            IsLastRowOtroComprobanteNacional = false;
        }

}
}
