/*
 * Checks the header cells of an Excel worksheet, which were read earlier into a dictionary keyed
 * by cell address, and marks each checked cell on the sheet itself. A failing cell is filled red
 * and given an Excel comment with the reason; a passing cell is filled light blue and loses any
 * comment. ValidateMetadata checks the RFC in C8, then the month and year in C9 and C10, then G8
 * to G10 according to the document kind: send type and send date for Balanza, or request type,
 * order number and trámite number for Poliza and both Auxiliar kinds. Each check appends one flag
 * to a local list, and the result, also stored in IsValid, is true only when no flag is false. The
 * dictionary must hold every address the chosen branches read, since its indexer throws on a
 * missing key; the sheet is dynamic, so the Range calls are resolved at run time.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ExcelAddIn.Comun
{
    public static partial class Validators
    {

        /// <summary>
        /// Valida los valores de la metadata en la hoja activa.
        /// </summary>
        /// <param name="Metadata"> Diccionario de datos recolectados en la hoja electrónica activa</param>
        /// <returns>true> Sin errores de metadata; false> Hay inconsistencias en metadata</returns>
        public static bool ValidateMetadata(Dictionary<string, string> Metadata, Documents document, dynamic sheet)
        {

            // One flag per check, in the order the checks run; the count varies with the branches
            // taken, and the RFC check always adds at least one, so the list is never empty at the
            // end.
            var valid = new List<bool>{};
            /*************************************** RFC ********************************************/
            if (Metadata["C8"] == null || !Regex.IsMatch(Metadata["C8"].ToString(), REGEX_RFC, RegexOptions.None))
            {
                // Failure style used throughout: red fill plus a comment that tells the user what
                // to correct.
                sheet.Range["C8"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                // Comments are cleared before AddComment because Excel's AddComment fails on a
                // cell that already holds a comment, which would happen on a second validation
                // run.
                sheet.Range["C8"].ClearComments();
                sheet.Range["C8"].AddComment("El formato de RFC no es válido");
                valid.Add(false);
            }
            else
            {
                // Pass style used throughout: the light blue fill is restored and any comment from
                // an earlier failed run is removed.
                sheet.Range["C8"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                sheet.Range["C8"].ClearComments();
                valid.Add(true);
            }

            /*************************************** Mes y anio nulos ***************************************/
            if ((Metadata["C10"] == null || Metadata["C10"] == "" || Metadata["C10"] == "0") && (Metadata["C9"] == null || Metadata["C9"] == "" || Metadata["C9"] == "00"))
            {
                // Both empty: a year counts as empty when null, "" or "0", and a month when null,
                // "" or "00"; a month of "0" is not caught here and falls to the next branch.
                sheet.Range["C9"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                sheet.Range["C9"].ClearComments();
                sheet.Range["C9"].AddComment("Favor de seleccionar un mes.");
                valid.Add(false);

                sheet.Range["C10"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                sheet.Range["C10"].ClearComments();
                sheet.Range["C10"].AddComment("Favor de seleccionar un año.");
                valid.Add(false);
            }


            /**************************** Anio nulo con mes lleno ***************************************/
            else if ((Metadata["C10"] == null || Metadata["C10"] == "" || Metadata["C10"] == "0") && (Metadata["C9"] != null || Metadata["C9"] != ""))
            {
                // The test on C9 in this condition is true for any value, so this branch runs
                // whenever the year is empty and the first case did not match; the year is always
                // flagged.
                sheet.Range["C10"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                sheet.Range["C10"].ClearComments();
                sheet.Range["C10"].AddComment("Favor de seleccionar un año.");
                valid.Add(false);

                // The month must be numeric and earlier than the current month, e.g. "03" passes
                // while the clock is in month 5, but "05" fails because that month is still open.
                if (Metadata["C9"] != null && Convert.ToInt32(Metadata["C9"]) < DateTime.Now.Month)
                {
                    sheet.Range["C9"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                    sheet.Range["C9"].ClearComments();
                    valid.Add(true);
                }
                else
                {
                    sheet.Range["C9"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                    sheet.Range["C9"].ClearComments();
                    sheet.Range["C9"].AddComment("Favor de seleccionar un mes cerrado inmediato anterior.");
                    valid.Add(false);
                }
            }
            /**************************** Mes nulo con anio lleno ***************************************/
            else if ((Metadata["C9"] == null || Metadata["C9"] == "" || Metadata["C9"] == "0" || Metadata["C9"] == "00") && (Metadata["C10"] != null || Metadata["C10"] != ""))
            {
                // Month empty (null, "", "0" or "00") with a year present, since the empty-year
                // cases were handled above; the month is always flagged.
                sheet.Range["C9"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                sheet.Range["C9"].ClearComments();
                sheet.Range["C9"].AddComment("Favor de seleccionar un mes.");
                valid.Add(false);

                // Convert.ToInt32 needs numeric text here; any year after the current one is
                // rejected, while the current or an earlier year passes.
                if (Metadata["C10"] != null && Convert.ToInt32(Metadata["C10"]) > DateTime.Now.Year)
                {
                    sheet.Range["C10"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                    sheet.Range["C10"].ClearComments();
                    sheet.Range["C10"].AddComment("No se permite generar documentos con años posteriores.");
                    valid.Add(false);
                }
                else
                {
                    sheet.Range["C10"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                    sheet.Range["C10"].ClearComments();
                    valid.Add(true);
                }
            }


            /**************************** Anio completo con mes completo ***************************************/
            else if ((Metadata["C9"] != null || Metadata["C9"] != "") && (Metadata["C10"] != null || Metadata["C10"] != ""))
            {

                    /*************************************  Anio mayor al actual ***************************************/
                    if (Metadata["C10"] != null && Convert.ToInt32(Metadata["C10"]) > DateTime.Now.Year)
                    {
                        // Both month and year filled. With a future year only C10 is painted and
                        // recorded; C9 is left untouched and keeps whatever fill and comment it
                        // had before.
                        sheet.Range["C10"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                        sheet.Range["C10"].ClearComments();
                        sheet.Range["C10"].AddComment("No se permite generar documentos con años posteriores.");
                        valid.Add(false);

                    }
                    else
                    {


			// Any earlier year accepts every month, e.g. month 12 of the previous year passes both
			// cells.
			if (Metadata["C10"] != null && Convert.ToInt32(Metadata["C10"]) < DateTime.Now.Year)
                        {
                            /*************************************  Anio anterior al actual ***************************************/

                            sheet.Range["C9"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                            sheet.Range["C9"].ClearComments();
                            valid.Add(true);

                            sheet.Range["C10"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                            sheet.Range["C10"].ClearComments();
                            valid.Add(true);
                        }

                        /*************************************  Validaciones para meses del mismo anio ***************************************/
                        else if (Metadata["C9"] != null && Convert.ToInt32(Metadata["C9"]) < DateTime.Now.Month)
                        {
                            // In the current year the month must be strictly before the current
                            // one: in month 5, months 1 to 4 pass; in January no month passes.
                            sheet.Range["C9"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                            sheet.Range["C9"].ClearComments();
                            valid.Add(true);

                            sheet.Range["C10"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                            sheet.Range["C10"].ClearComments();
                            valid.Add(true);

                        }
                        else
                        {

                            // A current-year month that is not yet closed fails the month only;
                            // the year itself is valid and is painted blue below.
                            sheet.Range["C9"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                            sheet.Range["C9"].ClearComments();
                            sheet.Range["C9"].AddComment("Solo se permite mes de Enero al mes cerrado inmediato anterior.");
                            valid.Add(false);


                            sheet.Range["C10"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                            sheet.Range["C10"].ClearComments();
                            valid.Add(true);
                        }
                    }
            }



            /**************************************************** Documentos ***************************************************/
            if (document == Documents.Balanza)
            {
                /*************************************** Envio ********************************************/
                if (Metadata["G8"] == null || (Metadata["G8"].ToString() != "N" && Metadata["G8"].ToString() != "C"))
                {
                    // The send type must be exactly "N" or "C"; the comparison is ordinal, so
                    // lowercase letters or surrounding spaces fail.
                    sheet.Range["G8"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                    sheet.Range["G8"].ClearComments();
                    sheet.Range["G8"].AddComment("Favor de Ingresar un tipo de envío válido");
                    valid.Add(false);
                }
                else
                {
                    sheet.Range["G8"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                    sheet.Range["G8"].ClearComments();
                    valid.Add(true);
                }
                /*************************************** Fecha de envio ********************************************/
                if (Metadata["G8"] == null || Metadata["G8"].ToString() == "C")
                {
                    // The send date is required when the type is "C", and also when G8 is null, so
                    // a missing type gets both G8 and G9 flagged.
                    if (Metadata["G9"] == null || Metadata["G9"] == "0" || Metadata["G9"] == "")
                    {
                        sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                        sheet.Range["G9"].ClearComments();
                        sheet.Range["G9"].AddComment("La Fecha es requerida cuando envie un documento tipo C (aaaa-mm-dd).");
                        valid.Add(false);
                    }
                    else
                    {

                        // TryParse runs first, so the later Convert.ToDateTime calls only see text
                        // that already parses; the date must also match REGEX_DATE and fall
                        // between the fixed lower bound in this condition and DateTime.Now, so a
                        // date-only value for today parses to midnight and passes.
                        if (!DateTime.TryParse(Metadata["G9"].ToString(), out DateTime tempDate) || !Regex.IsMatch(Metadata["G9"].ToString(), REGEX_DATE) || Convert.ToDateTime(Metadata["G9"].ToString()) > DateTime.Now || Convert.ToDateTime(Metadata["G9"].ToString()) < new DateTime(2015, 1, 1))
                        {
                            sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                            sheet.Range["G9"].ClearComments();
                            sheet.Range["G9"].AddComment("La Fecha es inválida (aaaa-mm-dd) o es mayor al día de hoy.");
                            valid.Add(false);
                        }
                        else
                        {
                            sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                            sheet.Range["G9"].ClearComments();
                            valid.Add(true);
                        }
                    }
                }
                else if (Metadata["G8"] == "N")
                {
                    if (Metadata["G9"] != "0" && Metadata["G9"] != "")
                    {
                        // Type "N" must not carry a date: G9 must be "0" or ""; a null G9 differs
                        // from both and is also flagged.
                        sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                        sheet.Range["G9"].ClearComments();
                        sheet.Range["G9"].AddComment("La Fecha No es requerida cuando envie un documento tipo N (aaaa-mm-dd).");
                        valid.Add(false);
                    }
                    else
                    {
                        sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                        sheet.Range["G9"].ClearComments();
                        valid.Add(true);
                    }
                }
                else
                {
                    if ((Metadata["G9"] == "0" || Metadata["G9"] == "") && Metadata["G8"] != "N")
                    {
                        // Reached for any non-null type other than "N" or "C", which G8 already
                        // marked red; G9 passes only when it is "0" or "", and otherwise no flag
                        // is added and the cell is left as it was.
                        sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                        sheet.Range["G9"].ClearComments();
                        valid.Add(true);
                    }
                    else if (Metadata["G8"] == "C")
                    {
                        sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                        sheet.Range["G9"].ClearComments();
                        sheet.Range["G9"].AddComment("La Fecha es requerida cuando envie un documento tipo C (dd/mm/aaaa).");
                        valid.Add(false);
                    }
                }
            }

            // For these document kinds G8 holds a request type, G9 an order number and G10 a
            // trámite number; here G8 is only tested for emptiness, and the type lists below
            // decide which number is checked.
            if (document == Documents.Poliza || document == Documents.AuxiliarCuentas || document == Documents.AuxiliarFolios)
            {
                /*************************************** Tipo de Solicitud ********************************************/
                if (Metadata["G8"] == null || Metadata["G8"] == "" || Metadata["G8"] == "0")
                {
                    sheet.Range["G8"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                    sheet.Range["G8"].ClearComments();
                    sheet.Range["G8"].AddComment("Favor de Ingresar un Tipo de Solicitud válido");
                    valid.Add(false);
                }
                else
                {
                    sheet.Range["G8"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                    sheet.Range["G8"].ClearComments();
                    valid.Add(true);

                }

                // With no request type and no order number, G9 passes and the jump skips the
                // order-number format check.
                if ((Metadata["G8"] == null || Metadata["G8"] == "" || Metadata["G8"] == "0"))
                {
                    /*************************************** No. de Orden ********************************************/
                    if (Metadata["G9"] == null || Metadata["G9"] == "" || Metadata["G9"] == "0")
                    {
                        sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                        sheet.Range["G9"].ClearComments();
                        valid.Add(true);
                        goto CONTINUAR;

                    }
                }
                // Order-number requests, plus an empty or "0" type that reaches this point; a null
                // type matches none of these values. ToString is called on G9, so G9 is expected
                // to be non-null here.
                if (Metadata["G8"] == "AF" || Metadata["G8"] == "FC" || Metadata["G8"] == "0" || Metadata["G8"] == "")
                {

                    if (!Regex.IsMatch(Metadata["G9"].ToString(), REGEX_NO_ORDEN, RegexOptions.None))
                    {
                        sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                        sheet.Range["G9"].ClearComments();
                        sheet.Range["G9"].AddComment("Formato de No. de Orden es inválido.");
                        valid.Add(false);
                    }
                    else
                    {
                        sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                        sheet.Range["G9"].ClearComments();
                        valid.Add(true);
                    }
                    // An order-number request must leave the trámite number empty, so a filled G10
                    // is flagged even when its format is correct.
                    if (Metadata["G10"] == null || Metadata["G10"] == "" || Metadata["G10"] == "0")
                    {
                        sheet.Range["G10"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                        sheet.Range["G10"].ClearComments();
                        valid.Add(true);
                    }
                    else
                    {
                        sheet.Range["G10"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                        sheet.Range["G10"].ClearComments();
                        sheet.Range["G10"].AddComment("No. de Trámite es requerido para solicitud DE - CO");
                        valid.Add(false);
                    }
                }

            // Reached by the jump above or by normal flow after the order-number checks.
            CONTINUAR:
                /*************************************** No. de Tramite ********************************************/
                if (Metadata["G8"] == null || Metadata["G8"] == "" || Metadata["G8"] == "0")
                {
                    // With no request type and no trámite number, G10 passes and the jump to END
                    // skips the trámite checks, leaving only the result step.
                    if (Metadata["G10"] == null || Metadata["G10"] == "" || Metadata["G10"] == "0")
                    {
                        sheet.Range["G10"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                        sheet.Range["G10"].ClearComments();
                        valid.Add(true);

                        goto END;
                    }

                }
                // Trámite requests, plus an empty or "0" type with G10 filled. With an empty type
                // and both G9 and G10 filled, both numbers are checked twice: each cell is
                // repainted by its second check, but the false flags from the first checks stay in
                // the list, so the result fails even if a cell ends blue.
                if (Metadata["G8"] == "DE" || Metadata["G8"] == "CO" || Metadata["G8"] == "0" || Metadata["G8"] == "")
                {
                    // IsNullOrWhiteSpace is tested first so the regex never runs on a null or
                    // blank value.
                    if (String.IsNullOrWhiteSpace(Metadata["G10"]) || !Regex.IsMatch(Metadata["G10"].ToString(), REGEX_TRAMITE, RegexOptions.None))
                    {
                        sheet.Range["G10"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                        sheet.Range["G10"].ClearComments();
                        sheet.Range["G10"].AddComment("Formato No. de Trámite es inválido.");
                        valid.Add(false);
                    }
                    else
                    {
                        sheet.Range["G10"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                        sheet.Range["G10"].ClearComments();
                        valid.Add(true);
                    }
                    /*************************************** No. de Orden ********************************************/
                    if (Metadata["G9"] == null || Metadata["G9"] == "" || Metadata["G9"] == "0")
                    {
                        // A trámite request must leave the order number empty.
                        sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(204, 236, 255);
                        sheet.Range["G9"].ClearComments();
                        valid.Add(true);
                    }
                    else
                    {
                        sheet.Range["G9"].Interior.Color = System.Drawing.Color.FromArgb(255, 0, 0);
                        sheet.Range["G9"].ClearComments();
                        sheet.Range["G9"].AddComment("No. de Orden es requerido para solicitud AF - FC");
                        valid.Add(false);
                    }
                }

            }
            // Jump target that skips the rest of the G8 to G10 checks; normal flow from every
            // document kind also arrives here.
            END:


            /*************************************** Resultado ********************************************/
            if (valid.Where(v => v == false).Count() > 0)
                IsValid = false;
            else
                IsValid = true;

            // The outcome is written to the IsValid member and returned; a single false flag makes
            // it false, e.g. a valid RFC with a flagged month still fails.
            return IsValid;
        }
    }
}
