/*
 * Drives the add-in through a Host fixture that exposes the Excel application, and checks what its
 * buttons and edit handlers leave behind. The Plantilla button writes the template and opens it.
 * The default save format switches with the tag of the workbook last opened or saved. Header edits
 * colour and comment their cell. Generar XML refuses a sheet that makes no document. Host.Click is
 * given a button caption and a file name, and the Plantilla test shows that file ending up at
 * Host.PathOf of that name.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

public class AddInTests
{
    /// <summary>
    /// Cell fills the tests expect: red for a refused value, light blue for an accepted one.
    /// </summary>
    private static readonly Color Red = Color.FromArgb(255, 0, 0);
    private static readonly Color LightBlue = Color.FromArgb(204, 236, 255);

    [Fact]
    public void Plantilla_WritesTheTemplateAndOpensItInAccountingMode()
    {
        using (var host = new Host())
        {
            host.Click("Plantilla", "contabilidad.xltm");

            Assert.True(File.Exists(host.PathOf("contabilidad.xltm")));
            var workbook = host.ExcelApp.ActiveWorkbook;
            Assert.Equal(host.PathOf("contabilidad.xltm"), workbook.FullName);
            // The whole sheet list is compared in order, so adding, renaming or moving a template
            // sheet fails this test.
            Assert.Equal(new[] { "Catálogo", "Balanza", "Póliza", "Transacción", "Compra Nacional", "Otra Compra Nacional", "Compra Extranjera", "Cheque",
                "Transferencia", "Otro Método Pago", "AuxiliarCuentas", "Detalle Aux", "AuxiliarFolios", "Comprobante Nacional", "Otro Comprobante Nacional",
                "Comprobante Extranjero" }, workbook.Sheets.Select(s => s.Name));
            // Opening the written template leaves Excel's default save format on the macro-enabled
            // template format.
            Assert.Equal(Excel.XlFileFormat.xlOpenXMLTemplateMacroEnabled, host.ExcelApp.DefaultSaveFormat);
        }
    }

    [Fact]
    public void SaveFormat_FollowsTheWorkbookTag()
    {
        using (var host = new Host())
        {
            // Two copies of the template get their Keywords package property replaced, cleared on
            // one and set to another word on the other. Disposing the document ends the edit
            // before Excel opens the file.
            foreach (var (name, keywords) in new[] { ("sin etiqueta.xlsx", null), ("otra etiqueta.xlsx", "Otro") })
            {
                File.Copy("ExcelTemplate.xltm", host.PathOf(name));
                using (var document = SpreadsheetDocument.Open(host.PathOf(name), true))
                    document.PackageProperties.Keywords = keywords;
            }

            // The format follows whichever workbook was last opened or saved: the tagged template
            // gives the template format, an untagged copy gives the plain workbook format.
            var tagged = host.OpenTemplate();
            Assert.Equal(Excel.XlFileFormat.xlOpenXMLTemplateMacroEnabled, host.ExcelApp.DefaultSaveFormat);
            var untagged = host.ExcelApp.Workbooks.Open(host.PathOf("sin etiqueta.xlsx"));
            Assert.Equal(Excel.XlFileFormat.xlOpenXMLWorkbook, host.ExcelApp.DefaultSaveFormat);

            tagged.Save();
            Assert.Equal(Excel.XlFileFormat.xlOpenXMLTemplateMacroEnabled, host.ExcelApp.DefaultSaveFormat);
            untagged.Save();
            Assert.Equal(Excel.XlFileFormat.xlOpenXMLWorkbook, host.ExcelApp.DefaultSaveFormat);

            tagged.Save();
            // A keyword other than the template's own counts as no tag, so opening this copy
            // switches to the plain format.
            var otherTag = host.ExcelApp.Workbooks.Open(host.PathOf("otra etiqueta.xlsx"));
            Assert.Equal(Excel.XlFileFormat.xlOpenXMLWorkbook, host.ExcelApp.DefaultSaveFormat);
            tagged.Save();
            otherTag.Save();
            Assert.Equal(Excel.XlFileFormat.xlOpenXMLWorkbook, host.ExcelApp.DefaultSaveFormat);

            // With only the untagged copies still open, closing the tagged workbook after its save
            // leaves the plain format.
            tagged.Save();
            tagged.Close();
            Assert.Equal(Excel.XlFileFormat.xlOpenXMLWorkbook, host.ExcelApp.DefaultSaveFormat);
        }
    }

    [Fact]
    public void HeaderEdits_PaintABadRfcOrAPlaceholderMonthRed()
    {
        using (var host = new Host())
        {
            host.OpenTemplate();

            host.Enter("Catálogo", "C8=abc");
            Assert.Equal(Red, host.Cell("Catálogo", "C8").Interior.Color);
            Assert.Equal("El formato de RFC no es válido", host.Cell("Catálogo", "C8").Comment);

            host.Enter("Catálogo", "C8=XAXX010101000");
            Assert.Equal(LightBlue, host.Cell("Catálogo", "C8").Interior.Color);
            Assert.Null(host.Cell("Catálogo", "C8").Comment);

            // The year is entered first; month 00 is then refused as no month chosen.
            host.Enter("Catálogo", "C10=2020", "C9=00");
            Assert.Equal(Red, host.Cell("Catálogo", "C9").Interior.Color);
            Assert.Equal("Favor de seleccionar un mes.", host.Cell("Catálogo", "C9").Comment);
        }
    }

    [Fact]
    public void GenerarXml_OnASheetThatMakesNoDocument_OnlyShowsHelp()
    {
        using (var host = new Host())
        {
            host.OpenTemplate();
            host.ExcelApp.ActiveWorkbook.Sheets["Cheque"].Activate();

            // Generar XML acts on the active sheet, and Cheque only feeds a Póliza, so the click
            // gives exactly one help message.
            host.Click("Generar XML", "cheque.xml");

            Assert.StartsWith("Favor de seleccionar la hoja con la cual quiere generar un documento", Assert.Single(host.Messages));
            // libro.xltm being the only file shows that neither cheque.xml nor a zip was written.
            Assert.Equal(new[] { "libro.xltm" }, Directory.GetFiles(host.Folder).Select(Path.GetFileName));
        }
    }
}
