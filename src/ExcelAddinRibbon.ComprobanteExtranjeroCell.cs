namespace ExcelAddIn
{
    using System;
    using System.Collections.Generic;
    using System.IO.Compression;
    using System.Linq;
    using Microsoft.Office.Interop.Excel;
    using Microsoft.Office.Tools.Ribbon;

    /// <summary>
    /// Cinta de opciones del complemento de Excel.
    /// </summary>
    public partial class ExcelAddinRibbon : RibbonBase
    {
        /// <summary>
        /// Maneja los eventos cuando el valor de una celda cambia en la hoja.
        /// </summary>
        /// <param name="Target">Rango de celda que ha sido modificado.</param>
        /// <param name="metadata">Metadatos del comprobante.</param>
        /// <param name="cellAddress">Dirección de la celda como cadena.</param>
        private void ComprobanteExtranjeroCell(Range Target, Dictionary<string, string> metadata, string cellAddress)
        {
            // The row number is the digits after the last '$' in the address, so "$D$15" gives 15
            // and the range is built for row 14. The address must end in a row number or
            // Convert.ToInt32 throws.
            Range range = sheet.Range[Comun.Tools.GetRange(Convert.ToInt32(cellAddress.Split('$').Last()) - 1, "H", "B")];

            // Cells.Value is read before the header checks, so the row values are fetched even
            // when no validation follows.
            var valuesCE = (Array)range.Cells.Value;
            // ID Trib Ext
            metadata.Add("G8", !string.IsNullOrEmpty(Comun.Tools.GetValue("G8", sheet)) ? Comun.Tools.GetValue("G8", sheet) : "0");
            //Nombre Trib Ext
            metadata.Add("G9", !string.IsNullOrEmpty(Comun.Tools.GetValue("G9", sheet)) ? Comun.Tools.GetValue("G9", sheet) : "0");
            //Moneda de la Contraprestación
            metadata.Add("G10", !string.IsNullOrEmpty(Comun.Tools.GetValue("G10", sheet)) ? Comun.Tools.GetValue("G10", sheet) : "0");

            if (cellAddress != "$C$8" && cellAddress != "$C$9" && cellAddress != "$C$10" &&
                cellAddress != "$G$8" && cellAddress != "$G$9" && cellAddress != "$G$10" &&
                cellAddress != "$A$1" && !this.IsLastRowComprobanteExtranjero)
            {
                this.IsValid = Comun.Validators.ValidateComprobanteExtranjero(valuesCE, range, sheet, Comun.Tools.IsOptional(valuesCE, 7, sheet), 7);
            }

            // The flag is cleared after every change, so it suppresses validation for one call
            // only.
            this.IsLastRowComprobanteExtranjero = false;
        }
    }
}
