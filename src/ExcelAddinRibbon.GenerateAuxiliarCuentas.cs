namespace ExcelAddIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Office.Tools.Ribbon;
    using Excel = Microsoft.Office.Interop.Excel;
    using ExcelAddin.AuxiliarCtas;
    using System.Xml.Linq;
    using System.Xml;
    using System.Xml.XPath;
    using System.Xml.Schema;

    public partial class ExcelAddinRibbon
    {
        #region Métodos..

        private void GenerateAuxiliarCuentas()
        {
            var myNamespace = global::ExcelAddIn.Properties.Settings.Default.Namespace;
            var auxiliarCtasNamespace = global::ExcelAddIn.Properties.Settings.Default.AuxiliarCtasNamespace;
            var auxiliarCtasXsd = global::ExcelAddIn.Properties.Settings.Default.AuxiliarCtasXSD;
            this.IsValid = true;

            //Generamos objeto de tipo Auxiliar de Cuentas con los valores del encabezado capturados en excel.
            var myRootTag = new AuxiliarCuentas
            {
                Version = Properties.Settings.Default.AddInVersion,
                Rfc = Comun.Tools.GetValue("C8", sheet),
                Mes = Comun.Tools.GetValue("C9", sheet),
                Ano = Comun.Tools.GetValue("C10", sheet),
                TipoSolicitud = Comun.Tools.GetValue("G8", sheet),
                NumOrden = Comun.Tools.GetValue("G9", sheet),
                NumTramite = Comun.Tools.GetValue("G10", sheet)
            };

            var dict = new Dictionary<string, string>()
            {
                { "C8", myRootTag.Rfc },
                { "C9", myRootTag.Mes },
                { "C10", myRootTag.Ano },
                { "G8", myRootTag.TipoSolicitud },
                { "G9", myRootTag.NumOrden },
                { "G10", myRootTag.NumTramite }
            };

            // The header cells are checked against the AuxiliarCuentas rules. A false result skips
            // all XML building below, but the final checks and messages still run.
            IsValid = Comun.Validators.ValidateMetadata(dict, Comun.Documents.AuxiliarCuentas, sheet);

            XNamespace schemaXmlns = XNamespace.Get(auxiliarCtasNamespace);
            XNamespace xmlns = XNamespace.Get(myNamespace);
            XNamespace auxiliarSchemaLocation = String.Format("{0} {1}", auxiliarCtasNamespace, auxiliarCtasXsd);

            // Creamos documento Xml y agreamos el nodo root Auxiliar con sus atributos.
            var doc = new XDocument(
              new XDeclaration("1.0", "utf-8", "yes"),
              new XElement(schemaXmlns + "AuxiliarCtas",
                       new XAttribute(XNamespace.Xmlns + "auxiliar", auxiliarCtasNamespace)));

            // Creamos manejador de esquemas XML.
            var manager = new XmlNamespaceManager(new NameTable());
            manager.AddNamespace("auxiliar", auxiliarCtasNamespace);

            //Generamos variable de tipo int que nos mostrara el número de cuentas capturadas en la hoja actual..
            int totalCuentas = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());
            var totalDetalle = 0;

            if (this.IsValid)
            {
                // Iniciamos creación de archivo XML.
                // Agregamos atributos al nodo root Auxiliar.
                doc.Root.Add(new XAttribute(XNamespace.Xmlns + "xsi", xmlns.NamespaceName));
                // The value is the auxiliary namespace and the XSD location, separated by one
                // space, as schemaLocation pairs expect.
                doc.Root.Add(new XAttribute(xmlns + "schemaLocation", auxiliarSchemaLocation));
                doc.Root.Add(new XAttribute("Version", myRootTag.Version));
                doc.Root.Add(new XAttribute("RFC", myRootTag.Rfc));
                doc.Root.Add(new XAttribute("Mes", myRootTag.Mes));
                doc.Root.Add(new XAttribute("Anio", myRootTag.Ano));
                doc.Root.Add(new XAttribute("TipoSolicitud", myRootTag.TipoSolicitud));
                // Add ignores null content, so NumOrden and NumTramite are left out entirely when
                // their cells are empty, rather than written as empty attributes.
                doc.Root.Add(String.IsNullOrEmpty(myRootTag.NumOrden) == true ? null : new XAttribute("NumOrden", myRootTag.NumOrden));
                doc.Root.Add(String.IsNullOrEmpty(myRootTag.NumTramite) == true ? null : new XAttribute("NumTramite", myRootTag.NumTramite));

                if (this.IsValid)
                {
                    var myList = new List<string>();
                    var iRowDetails = 14;

                    // Cambiamos a la hoja del catálogo de cuentas.
                    ChangeSheet("Catálogo");

                    var listCuentas = new List<string>();

                    //Generamos variable de tipo int que nos mostrara el número de cuentas que existen dentro del Catálogo..
                    int totalCuentasCatalogo = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());

                    // Catalogue rows also start at row 14. Only the second column of each range is
                    // kept, as the list of valid account numbers.
                    for (var i = 1; i <= totalCuentasCatalogo; i++)
                    {
                        //Generamos un rango de Excel que nos permitirá obtener los valores del archivo XML según la celda que especifiquemos            
                        Excel.Range rangoCuentas = sheet.Range[Comun.Tools.GetRange(iRowDetails, "G", "B")];

                        //Asignación de datos para el arreglo de objetos. Obtenemos los valores capturados en el excel, seleccionando la celda a través del objeto range.                
                        var cuentasArreglo = (Array)rangoCuentas.Cells.Value;

                        listCuentas.Add(cuentasArreglo.GetValue(1, 2) == null ? string.Empty : cuentasArreglo.GetValue(1, 2).ToString());

                        iRowDetails = iRowDetails + 1;
                    }

                    // Cambiamos a la hoja del auxiliar de cuentas.
                    ChangeSheet("AuxiliarCuentas");

                    //Reiniciamos el registro a 14.
                    iRowDetails = 14;

                    // The rows of the AuxiliarCuentas sheet are read one per account. The first
                    // failure stops the loop with IsValid false.
                    for (var i = 1; i <= totalCuentas; i++)
                    {
                        var canAdd = false;
                        // Agregamos atributos al nodo Cuenta.
                        //Generamos un rango de Excel que nos permitirá obtener los valores del archivo XML según la celda que especifiquemos            
                        Excel.Range rangoAuxiliar = sheet.Range[Comun.Tools.GetRange(iRowDetails, "E", "B")];

                        //Datos capturados en el excel, seleccionando las celdas desde el objeto range.
                        var myvalues = (Array)rangoAuxiliar.Cells.Value;

                        //Generamos variable con los números de cuenta capturados para comparar posteriormente..
                        var detalleCuentas = new List<string>();
                        // lastRow restarts at 14 for every account, so the whole column of account
                        // numbers is re-read each time and passed to the validator for comparison.
                        var lastRow = 14;

                        // A1 is read again on each pass. It is the same cell as the one that set
                        // totalCuentas, because the sheet has not changed since then.
                        int totalRowsSheet = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());

                        for (var j = 1; j <= totalRowsSheet; j++)
                        {
                            //Generamos un rango de Excel que nos permitirá obtener los valores del archivo XML según la celda que especifiquemos            
                            Excel.Range rango = sheet.Range[Comun.Tools.GetRange(lastRow, "E", "B")];

                            //Asignación de datos para el arreglo de objetos. Obtenemos los valores capturados en el excel, seleccionando la celda a través del objeto range.                
                            var arr = (Array)rango.Cells.Value;

                            //Agregamos los valores que se comparan
                            detalleCuentas.Add(arr.GetValue(1, 1) == null ? string.Empty : arr.GetValue(1, 1).ToString());
                            lastRow = lastRow + 1;
                        }

                        // An account number that is absent from the catalogue stops generation,
                        // after showing the number that was not found.
                        if (listCuentas.Where(x => x == myvalues.GetValue(1, 1).ToString()).Count() == 0)
                        {
                            this.IsValid = false;
                            System.Windows.Forms.MessageBox.Show(String.Format("El 'Número de Cuenta: {0} no existe en el Catálogo de Cuentas, favor de verificar.", myvalues.GetValue(1, 1).ToString()));
                            break;
                        }

                        this.IsValid = Comun.Validators.ValidateAuxiliarCuentas(myvalues, rangoAuxiliar, sheet, detalleCuentas, true);

                        if (!this.IsValid)
                        {
                            break;
                        }

                        if (this.IsValid)
                        {
                            // myList records the accounts already added. A repeated NumCta ends
                            // the loop with IsValid false and no message of its own, so each
                            // NumCta appears at most once in the document.
                            if (myList.Where(p => p == myvalues.GetValue(1, 1).ToString()).Count() == 0)
                            {
                                myList.Add(myvalues.GetValue(1, 1).ToString());
                                canAdd = true;
                            }
                            else
                            {
                                this.IsValid = false;
                                break;
                            }

                            // Continuando la creación del archivo XML agregamos el nodo Cuenta.
                            if (canAdd)
                            {
                                // Columns 1 to 4 of the row become NumCta, DesCta, SaldoIni and
                                // SaldoFin, in that order.
                                doc.Root.Add(new XElement(schemaXmlns + "Cuenta",
                                                          new XAttribute("NumCta", myvalues.GetValue(1, 1).ToString()),
                                                          new XAttribute("DesCta", myvalues.GetValue(1, 2).ToString()),
                                                          new XAttribute("SaldoIni", myvalues.GetValue(1, 3).ToString()),
                                                          new XAttribute("SaldoFin", myvalues.GetValue(1, 4).ToString())));
                            }
                        }

                        iRowDetails = iRowDetails + 1;
                    }
                }

                if (this.IsValid)
                {
                    // Cambiamos a la hoja del detalle del auxiliar.
                    ChangeSheet("Detalle Aux");

                    //Reiniciamos el registro a 14.
                    var iRowDetails = 14;

                    // This collects the third column of every detail row, which is the same value
                    // written as NumUnIdenPol below. The validator compares each row against this
                    // list.
                    var ListPolizasDA = new List<string>();

                    //Generamos variable de tipo int que nos mostrara el número de detalles capturados en la hoja..
                    totalDetalle = sheet.Range["A1"].value == null ? 1 : Convert.ToInt32(sheet.Range["A1"].value.ToString());

                    // The first pass only gathers the list. Elements are built in the second pass
                    // so that every row can be validated against the complete list.
                    for (var i = 1; i <= totalDetalle; i++)
                    {
                        //Generamos un rango de Excel que nos permitirá obtener los valores del archivo XML según la celda que especifiquemos            
                        Excel.Range rangoCuentas = sheet.Range[Comun.Tools.GetRange(iRowDetails, "G", "B")];

                        //Asignación de datos para el arreglo de objetos. Obtenemos los valores capturados en el excel, seleccionando la celda a través del objeto range.                
                        var polizaDA = (Array)rangoCuentas.Cells.Value;

                        ListPolizasDA.Add(polizaDA.GetValue(1, 3) == null ? string.Empty : polizaDA.GetValue(1, 3).ToString());

                        iRowDetails = iRowDetails + 1;
                    }

                    //Reiniciamos el registro a 14.
                    iRowDetails = 14;

                    for (var i = 1; i <= totalDetalle; i++)
                    {
                        //Generamos un rango de Excel que nos permitirá obtener los valores del archivo XML según la celda que especifiquemos            
                        Excel.Range rango = sheet.Range[Comun.Tools.GetRange(iRowDetails, "G", "B")];

                        //Asignación de datos para el arreglo de objetos. Obtenemos los valores capturados en el excel, seleccionando la celda a través del objeto range.                
                        var myvalues = (Array)rango.Cells.Value;

                        // The sheet is unprotected before each validation. ProtectSheet runs once,
                        // after all loops have finished or stopped.
                        UnprotectSheet();

                        //Variable de tipo boolean para validar que el sheet que estamos mostrando..
                        this.IsValid = Comun.Validators.ValidateDetalleAuxiliarCuentas(myvalues, rango, sheet, ListPolizasDA, true);

                        if (this.IsValid)
                        {
                            var numCta = myvalues.GetValue(1, 1).ToString();
                            // A detail is attached to the Cuenta with the same NumCta. Duplicates
                            // were rejected earlier, so at most one element matches.
                            var cuentaRoot = doc.Root.Elements(schemaXmlns + "Cuenta").FirstOrDefault(c => (string)c.Attribute("NumCta") == numCta);

                            if (cuentaRoot != null)
                            {
                                cuentaRoot.Add(new XElement(schemaXmlns + "DetalleAux",
                                                            new XAttribute("Fecha", Convert.ToDateTime(myvalues.GetValue(1, 2)).ToString("yyyy-MM-dd")),
                                                            new XAttribute("NumUnIdenPol", myvalues.GetValue(1, 3).ToString()),
                                                            new XAttribute("Concepto", myvalues.GetValue(1, 4).ToString()),
                                                            new XAttribute("Debe", myvalues.GetValue(1, 5).ToString()),
                                                            new XAttribute("Haber", myvalues.GetValue(1, 6).ToString())));
                            }
                            else
                            {
                                // A detail whose account has no Cuenta element stops processing
                                // with IsValid false.
                                System.Windows.Forms.MessageBox.Show(String.Format("El numero de cuenta {0} especificado no existe, favor de verificar", myvalues.GetValue(1, 1).ToString()));
                                this.IsValid = false;
                                break;
                            }
                        }

                        iRowDetails = iRowDetails + 1;
                    }
                }
            }

            // La siguiente validación verifica que cada elemento Cuenta que fué agregado tenga por lo menos un Detalle de Aux. de Cta.
            if (String.IsNullOrEmpty(Comun.Tools.VerifyChildNodesAuxiliar(doc, manager)))
            {
                // An empty result from VerifyChildNodesAuxiliar is treated as a Cuenta lacking any
                // DetalleAux. This check runs even when earlier steps already failed.
                this.IsValid = false;
                System.Windows.Forms.MessageBox.Show("Es necesario que las cuentas de Auxiliar cuenten con un detalle, favor de verificar.");
            }
            // Protection is restored before any dialog is shown, whatever the outcome of
            // validation.
            ProtectSheet();

            // Each Cuenta and each DetalleAux is one descendant element, so the count must equal
            // account rows plus detail rows. For example, 3 accounts and 5 details must give 8
            // elements. A row that produced no element, or a loop that stopped early, makes the
            // counts differ, and the file is not offered for saving.
            if (this.IsValid && doc.Root.Descendants().Count() == totalCuentas + totalDetalle)
            {
                var sfd = new System.Windows.Forms.SaveFileDialog();
                sfd.Filter = "Archivos Xml | *.xml";
                sfd.DefaultExt = "xml";
                // The suggested name is the RFC, then the year, then the month as captured in the
                // header cells, followed by the literal "XC".
                sfd.FileName = String.Format("{0}{1}{2}{3}", myRootTag.Rfc, myRootTag.Ano, myRootTag.Mes, "XC");

                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    doc.Save(sfd.FileName);
                    // Compression runs only after the XML has been written to the chosen path.
                    Comun.Tools.Compress(sfd.FileName, true);
                    System.Windows.Forms.MessageBox.Show("Su archivo fue correctamente generado...");
                }
            }
            else
            {
                // This single message covers both a failed validation and a mismatch between the
                // element count and the row counts.
                System.Windows.Forms.MessageBox.Show("Se encontraron errores al generar su archivo, favor de verificar.");
            }

            // Cambiamos a la hoja del auxiliar de cuentas.
            ChangeSheet("AuxiliarCuentas");
        }

        #endregion
    }
}
