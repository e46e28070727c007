/*
 * Row validators for the SAT electronic-accounting sheets. Each public Validate method lists one
 * rule per column of a data row, and ValidateRow applies them in order and paints every checked
 * cell through PaintCell. A rule turns a cell value into null or an error text. Opcional, Todas
 * and Unico wrap or combine rules, so each column's check is a single expression. Callers read the
 * row's values once as a 1-based two-dimensional array and pass the same range, so the painting
 * lands on the matching cells.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn.Comun
{
    public static partial class Validators
    {
        // Patterns of the SAT 1.3 schemas: t_RFC (12 or 13 characters), xs:date, t_NumOrden and
        // t_NumTramite.
        private const string REGEX_RFC = "^(?=.{12,13}$)[A-ZÑ&]{3,4}[0-9]{2}[0-1][0-9][0-3][0-9][A-Z0-9]?[A-Z0-9]?[0-9A-Z]?$";
        /// <summary>
        /// REGEX_RFC above accepts, for example, ABC010101AB1: three letters, six digits and three
        /// characters, 12 in all. Its lookahead rejects anything shorter than 12 or longer than 13
        /// characters before the rest is tried. REGEX_DATE checks only the digit layout, not the
        /// calendar.
        /// </summary>
        private const string REGEX_DATE = @"^\d{4}-\d{2}-\d{2}$";
        /// <summary>
        /// A match has three capitals, a digit from 0 to 6, six more digits, a slash and two
        /// digits, for example ABC0123456/12.
        /// </summary>
        private const string REGEX_NO_ORDEN = "^[A-Z]{3}[0-6][0-9][0-9]{5}(/)[0-9]{2}$";
        /// <summary>
        /// Two capitals and twelve digits, 14 characters in all, such as AB123456789012.
        /// </summary>
        private const string REGEX_TRAMITE = "^[A-Z]{2}[0-9]{12}$";

        // The result of the last ValidateMetadata.
        private static bool IsValid;

        #region Validaciones por hoja
        // Each row validator checks the cells of one data row in column order, paints each cell red
        // with a comment that says what is wrong, or light blue, and returns false if any failed.
        // The key lists hold that column of every row of the sheet, this one's included.

        public static bool ValidateCatalog(Array values, Excel.Range range, dynamic sheet, List<string> cuentas, bool generar)
        {
            // Catalog columns are: code, account number (unique in the sheet), description, an
            // optional subaccount that must be one of the sheet's account numbers, level and
            // nature. The level is parsed from the value's text, so a numeric cell 2 (a double)
            // gives "2" and passes, while 2.5 or 0 fails.
            return ValidateRow(values, range,
                Texto(REGEX_STRING_50, 50),
                Todas(Texto(REGEX_STRING_100, 100), Unico(cuentas)),
                Texto(REGEX_STRING_300, 300),
                Opcional(Todas(Texto(REGEX_STRING_100, 100), v => cuentas.Contains(v.ToString()) ? null : "La subcuenta no existe en el catálogo.")),
                v => int.TryParse(v?.ToString(), out var nivel) && nivel >= 1 ? null : "El nivel debe ser un número entero mayor o igual a 1.",
                v => v?.ToString() == "D" || v?.ToString() == "A" ? null : "La naturaleza debe ser D o A.");
        }

        public static bool ValidateBalanza(Array values, Excel.Range range, dynamic sheet, List<string> cuentas, bool generar)
        {
            // A Balanza row is a unique account number followed by four amounts.
            return ValidateRow(values, range, Todas(Texto(REGEX_STRING_100, 100), Unico(cuentas)), Importe(), Importe(), Importe(), Importe());
        }

        public static bool ValidatePoliza(Array values, Excel.Range range, dynamic sheet, List<string> polizas, bool generar)
        {
            return ValidateRow(values, range, Todas(Texto(REGEX_STRING_50, 50), Unico(polizas)), Fecha(), Texto(REGEX_STRING_300, 300));
        }

        public static bool ValidateTransaccion(Array values, Excel.Range range, dynamic sheet, List<Transaccion> transacciones, bool generar)
        {
            // The póliza number from column 1 limits the account check in column 2 to lines of the
            // same póliza, and a count above 1 means another line shares both. If column 1 is
            // empty, numPoliza is null and matches none of the stored entries, whose blanks were
            // stored as empty strings, so the count is 0.
            var numPoliza = values.GetValue(1, 1)?.ToString();
            return ValidateRow(values, range,
                Texto(REGEX_STRING_50, 50),
                Todas(Texto(REGEX_STRING_100, 100), v => transacciones.Count(t => t.NumPoliza == numPoliza && t.NumCta == v.ToString()) > 1 ? "La cuenta se repite en la póliza." : null),
                Texto(REGEX_STRING_100, 100), Texto(REGEX_STRING_200, 200), Importe(), Importe(), Texto(REGEX_STRING_20, 20));
        }

        public static bool ValidateCompraNacional(Array values, Excel.Range range, dynamic sheet, bool vacia, int ultimaColumna)
        {
            // When vacia is true, the row is accepted at once and none of its cells is checked or
            // painted. This holds for every validator below that takes vacia.
            return vacia || ValidateRow(values, range, Texto(REGEX_STRING_20, 20), Texto(REGEX_STRING_36, 36), Rfc(), Importe(), Opcional(Texto(REGEX_STRING_3, 3)), Opcional(Numero()));
        }

        public static bool ValidateOtraCompraNacional(Array values, Excel.Range range, dynamic sheet, bool vacia, int ultimaColumna)
        {
            return vacia || ValidateRow(values, range, Texto(REGEX_STRING_20, 20), Opcional(Texto(REGEX_STRING_20, 20)), Texto(REGEX_STRING_20, 20), Rfc(), Importe(), Opcional(Texto(REGEX_STRING_3, 3)), Opcional(Numero()));
        }

        public static bool ValidateCompraExtranjera(Array values, Excel.Range range, dynamic sheet, bool vacia, int ultimaColumna)
        {
            return vacia || ValidateRow(values, range, Texto(REGEX_STRING_20, 20), Texto(REGEX_STRING_36, 36), Opcional(Texto(REGEX_STRING_36, 36)), Importe(), Opcional(Texto(REGEX_STRING_3, 3)), Opcional(Numero()));
        }

        public static bool ValidateCheque(Array values, Excel.Range range, dynamic sheet, bool vacia, int ultimaColumna)
        {
            // Eleven rules, one for each column from B to L of the Cheque sheet.
            return vacia || ValidateRow(values, range, Texto(REGEX_STRING_20, 20), Texto(REGEX_STRING_20, 20), Texto(REGEX_STRING_3, 3), Opcional(Texto(REGEX_STRING_100, 100)),
                Texto(REGEX_STRING_50, 50), Fecha(), Texto(REGEX_STRING_300, 300), Rfc(), Importe(), Opcional(Texto(REGEX_STRING_3, 3)), Opcional(Numero()));
        }

        public static bool ValidateTransferencia(Array values, Excel.Range range, dynamic sheet, bool vacia, int ultimaColumna)
        {
            return vacia || ValidateRow(values, range, Texto(REGEX_STRING_20, 20), Opcional(Texto(REGEX_STRING_50, 50)), Texto(REGEX_STRING_3, 3), Opcional(Texto(REGEX_STRING_100, 100)),
                Texto(REGEX_STRING_50, 50), Texto(REGEX_STRING_3, 3), Opcional(Texto(REGEX_STRING_100, 100)), Fecha(), Texto(REGEX_STRING_300, 300), Rfc(), Importe(),
                Opcional(Texto(REGEX_STRING_3, 3)), Opcional(Numero()));
        }

        public static bool ValidateOtroMetodoPago(Array values, Excel.Range range, dynamic sheet, bool vacia, int ultimaColumna)
        {
            return vacia || ValidateRow(values, range, Texto(REGEX_STRING_20, 20), Texto(REGEX_STRING_2, 2), Fecha(), Texto(REGEX_STRING_300, 300), Rfc(), Importe(),
                Opcional(Texto(REGEX_STRING_3, 3)), Opcional(Numero()));
        }

        public static bool ValidateAuxiliarCuentas(Array values, Excel.Range range, dynamic sheet, List<string> cuentas, bool generar)
        {
            return ValidateRow(values, range, Todas(Texto(REGEX_STRING_100, 100), Unico(cuentas)), Texto(REGEX_STRING_100, 100), Importe(), Importe());
        }

        public static bool ValidateDetalleAuxiliarCuentas(Array values, Excel.Range range, dynamic sheet, List<string> polizas, bool generar)
        {
            return ValidateRow(values, range, Texto(REGEX_STRING_100, 100), Fecha(), Texto(REGEX_STRING_50, 50), Texto(REGEX_STRING_200, 200), Importe(), Importe());
        }

        public static bool ValidateAuxiliarFolios(Array values, Excel.Range range, dynamic sheet, List<string> polizas, bool generar)
        {
            return ValidateRow(values, range, Todas(Texto(REGEX_STRING_50, 50), Unico(polizas)), Fecha());
        }

        public static bool ValidateComprobanteNacional(Array values, Excel.Range range, dynamic sheet, bool vacia, int ultimaColumna)
        {
            return vacia || ValidateRow(values, range, Texto(REGEX_STRING_50, 50), Texto(REGEX_STRING_36, 36), Importe(), Rfc(),
                Opcional(Texto(REGEX_STRING_2, 2)), Opcional(Texto(REGEX_STRING_3, 3)), Opcional(Numero()));
        }

        public static bool ValidateOtroComprobanteNacional(Array values, Excel.Range range, dynamic sheet, bool vacia, int ultimaColumna)
        {
            return vacia || ValidateRow(values, range, Texto(REGEX_STRING_50, 50), Opcional(Texto(REGEX_STRING_20, 20)), Texto(REGEX_STRING_20, 20), Importe(), Rfc(),
                Opcional(Texto(REGEX_STRING_2, 2)), Opcional(Texto(REGEX_STRING_3, 3)), Opcional(Numero()));
        }

        public static bool ValidateComprobanteExtranjero(Array values, Excel.Range range, dynamic sheet, bool vacia, int ultimaColumna)
        {
            return vacia || ValidateRow(values, range, Texto(REGEX_STRING_50, 50), Texto(REGEX_STRING_36, 36), Opcional(Texto(REGEX_STRING_36, 36)), Importe(),
                Opcional(Texto(REGEX_STRING_2, 2)), Opcional(Texto(REGEX_STRING_3, 3)), Opcional(Numero()));
        }
        #endregion

        #region Reglas
        // A rule gives null for a good value, or the comment for a bad one.

        private static Func<object, string> Texto(Regex regex, int largo)
        {
            // The regex alone enforces the length; largo only appears in the message. A numeric
            // cell is matched through its ToString text, so 12 is tested as "12".
            return v => v != null && regex.IsMatch(v.ToString()) ? null : $"Se requiere un texto de 1 a {largo} caracteres.";
        }

        private static Func<object, string> Rfc()
        {
            return v => v != null && Regex.IsMatch(v.ToString(), REGEX_RFC) ? null : "El formato de RFC no es válido";
        }

        private static Func<object, string> Importe()
        {
            // ToDecimal gives null for an empty cell or non-numeric text, so the pattern fails and
            // both get the message.
            return v => ToDecimal(v) is decimal importe && importe >= ImporteMinimo && importe <= ImporteMaximo ? null : $"Se requiere un importe entre {ImporteMinimo} y {ImporteMaximo}.";
        }

        private static Func<object, string> Numero()
        {
            return v => ToDecimal(v) != null ? null : "Se requiere un número.";
        }

        private static Func<object, string> Fecha()
        {
            // Excel date cells arrive as DateTime and pass as they are. Text must be exactly
            // yyyy-MM-dd, so a one-digit month or a month 13 fails.
            return v => v is DateTime || (v != null && DateTime.TryParseExact(v.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _)) ? null : "La Fecha es inválida (aaaa-mm-dd).";
        }

        private static Func<object, string> Unico(List<string> valores)
        {
            // The count includes this row's own entry. For the list 100, 200, 100, both rows
            // holding 100 count 2 and fail, while 200 counts 1 and passes. The value is
            // dereferenced, so here it only ever runs after Texto inside Todas, which stops on
            // null first.
            return v => valores.Count(x => x == v.ToString()) > 1 ? "El valor se repite en la hoja." : null;
        }

        private static Func<object, string> Opcional(Func<object, string> regla)
        {
            // Null and empty text pass without running the inner rule. A numeric 0 gives "0",
            // which is not empty, so it is checked.
            return v => string.IsNullOrEmpty(v?.ToString()) ? null : regla(v);
        }

        // The first failing rule's comment.
        private static Func<object, string> Todas(params Func<object, string>[] reglas)
        {
            // Select is lazy, so FirstOrDefault stops at the first error, and later rules never
            // see a value that an earlier rule rejected. When every rule passes, the result is
            // null.
            return v => reglas.Select(regla => regla(v)).FirstOrDefault(error => error != null);
        }

        private static decimal? ToDecimal(object v)
        {
            // Numeric cells arrive as double and are cast. A double beyond decimal's range, or
            // NaN, makes the cast throw OverflowException instead of giving null.
            if (v is double numero) return (decimal)numero;
            // Other values are parsed from text with the invariant culture and NumberStyles.Float.
            // "1.5e3" gives 1500 and "-12.50" gives -12.50, but "1,500" fails because thousands
            // separators are not allowed.
            return decimal.TryParse(v?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var valor) ? valor : (decimal?)null;
        }
        #endregion

        // Checks columns 1, 2, ... of the row with one rule each and paints each cell.
        private static bool ValidateRow(Array values, Excel.Range range, params Func<object, string>[] reglas)
        {
            var valid = true;
            // Columns past the number of rules are neither checked nor painted. values is 1-based,
            // as Excel returns a range's values, so column 1 is the range's first cell.
            for (var column = 1; column <= reglas.Length; column++)
                valid &= PaintCell(range.Cells[1, column], reglas[column - 1](values.GetValue(1, column)));
            return valid;
        }

        // Red with the comment when there is an error, light blue with no comment when there is none.
        private static bool PaintCell(Excel.Range cell, string error)
        {
            cell.Interior.Color = error == null ? System.Drawing.Color.FromArgb(204, 236, 255) : System.Drawing.Color.FromArgb(255, 0, 0);
            // Clearing first drops the comment from an earlier run, so a corrected cell loses its
            // old error text.
            cell.ClearComments();
            if (error != null) cell.AddComment(error);
            return error == null;
        }
    }
}
