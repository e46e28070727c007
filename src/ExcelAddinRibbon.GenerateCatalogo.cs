/*
 * Builds an account-catalog XML document from the sheet and saves it where the user chooses.
 * Header values come from cells C8, C9 and C10 and are checked by Validators.ValidateMetadata. If
 * they pass, root attributes are added and the account rows from row 14 are read twice: first to
 * gather every account number, then to validate each row and write one Ctas element. The shared
 * IsValid field carries each result forward, and a final element count decides between the save
 * dialog and an error message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using ExcelAddIn.Comun;
using ExcelAddin.Catalogo;
using ExcelAddIn.Properties;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon : RibbonBase
    {
        private void GenerateCatalogo()
        {
            var XsiNamespace = Settings.Default.Namespace;
            var CatalogoNamespace = Settings.Default.CatalogoCuentasNamespace;
            var CatalogoXsd = Settings.Default.CatalogoCuentasXSD;

            var data = new CatalogoMain
            {
                Version = Settings.Default.AddInVersion,
                Rfc = Tools.GetValue("C8", sheet),
                Mes = Tools.GetValue("C9", sheet),
                Ano = Tools.GetValue("C10", sheet)
            };

            var metadata = new Dictionary<string, string>()
            {
                {"C8", data.Rfc},
                {"C9", data.Mes},
                {"C10", data.Ano}
            };

            IsValid = Validators.ValidateMetadata(metadata, Documents.Catalogo, sheet);

            var ns = XNamespace.Get(CatalogoNamespace);
            var xsi = XNamespace.Get(XsiNamespace);
            var xsiLocation = $"{CatalogoNamespace} {CatalogoXsd}";

            // The root starts with only the catalogocuentas namespace declaration; schema and
            // header attributes are added later, and only when the metadata is valid.
            var archivo = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                new XElement(ns + "Catalogo",
                    new XAttribute(XNamespace.Xmlns + "catalogocuentas", CatalogoNamespace)));

            // Cell A1 gives how many account rows to read, defaulting to 1 when empty; with A1 = 3
            // both loops read rows 14, 15 and 16.
            int rowCount = sheet.Range["A1"].value != null ? Convert.ToInt32(sheet.Range["A1"].value.ToString()) : 1;

            if (IsValid)
            {
                archivo.Root?.Add(new XAttribute(XNamespace.Xmlns + "xsi", xsi.NamespaceName));
                archivo.Root?.Add(new XAttribute(xsi + "schemaLocation", xsiLocation));
                archivo.Root?.Add(new XAttribute("Version", data.Version));
                archivo.Root?.Add(new XAttribute("RFC", data.Rfc));
                archivo.Root?.Add(new XAttribute("Mes", data.Mes));
                archivo.Root?.Add(new XAttribute("Anio", data.Ano));

                var ctasSatList = new List<string>();
                var line = 14;

                // This first pass stores each row's second-column value, or an empty string for a
                // blank cell, so every row can be validated against the complete list of account
                // numbers in the second pass.
                for (var time = 1; time <= rowCount; time++)
                {
                    var ws = (Excel.Range) sheet.Range[Tools.GetRange(line, "G", "B")];
                    var rs = (Array) ws.Cells.Value;
                    ctasSatList.Add(rs.GetValue(1, 2) == null ? string.Empty : rs.GetValue(1, 2).ToString());
                    line++;
                }

                line = 14;

                for (var time = 1; time <= rowCount; time++)
                {
                    var ws = (Excel.Range) sheet.Range[Tools.GetRange(line, "G", "B")];
                    var rs = (Array) ws.Cells.Value;

                    IsValid = Validators.ValidateCatalog(rs, ws, sheet, ctasSatList, true);

                    // Stopping at the first invalid row leaves fewer Ctas elements than rowCount,
                    // which the count check after the loops turns into the error message.
                    if (IsValid == false) break;

                    if (IsValid)
                    {
                        var attr = new XAttribute("SubCtaDe", rs.GetValue(1, 4) == null ? string.Empty : rs.GetValue(1, 4).ToString());

                        // XElement ignores null content, so SubCtaDe is written only when the
                        // fourth column has a value.
                        archivo.Root?.Add(new XElement(ns + "Ctas",
                            new XAttribute("CodAgrup", rs.GetValue(1, 1).ToString()),
                            new XAttribute("NumCta", rs.GetValue(1, 2).ToString()),
                            new XAttribute("Desc", rs.GetValue(1, 3).ToString()),
                            rs.GetValue(1, 4) == null ? null : attr,
                            new XAttribute("Nivel", rs.GetValue(1, 5).ToString()),
                            new XAttribute("Natur", rs.GetValue(1, 6).ToString())));
                    }

                    line++;
                }
            }

            // Root holds only childless Ctas elements, so its descendant count equals the number
            // of rows written.
            IsValid = archivo.Root.Descendants().Count() == rowCount;

            if (IsValid)
            {
                // The suggested name is RFC, year, month and then CT, in that order.
                var dialog = new SaveFileDialog
                {
                    Filter = @"Archivos Xml | *.xml",
                    DefaultExt = "xml",
                    FileName = $"{data.Rfc}{data.Ano}{data.Mes}CT"
                };

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    archivo.Save(dialog.FileName);
                    Tools.Compress(dialog.FileName, true);
                    MessageBox.Show(@"Su archivo fue correctamente generado...");
                }
            }
            else
            {
                MessageBox.Show(@"Se encontraron errores al generar su archivo, favor de verificar.");
            }
        }
    }
}
