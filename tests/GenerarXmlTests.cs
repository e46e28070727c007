/*
 * Fills a freshly opened template sheet by sheet, presses Generar XML on one sheet and checks the
 * messages shown and the XML and zip written. OpenWorkbook opens the template and gives each
 * listed sheet the same header: C8 the RFC, C9 the month and C10 the year, which come back as the
 * root's RFC, Mes and Anio. In every test A1 is set to the row count, data starts at row 14, and
 * FillRow writes its values from column B on. Child sheets are tied to their parent rows by the
 * key in their column B, and one failing row stops the whole file.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class GenerarXmlTests
{
    /// <summary>
    /// A UUID in the usual 8-4-4-4-12 hex layout, used wherever a comprobante needs a CFDI UUID.
    /// </summary>
    private const string Uuid = "6F9619FF-8B86-D011-B42D-00C04FC964FF";
    /// <summary>
    /// The two closing messages: one when the files were written, one when any row failed.
    /// </summary>
    private const string Generado = "Su archivo fue correctamente generado...";
    private const string ConErrores = "Se encontraron errores al generar su archivo, favor de verificar.";

    private static Host OpenWorkbook(params string[] sheetsWithHeader)
    {
        var host = new Host();
        host.OpenTemplate();
        foreach (var sheet in sheetsWithHeader) host.Fill(sheet, "C8=XAXX010101000", "C9=01", "C10=2025");
        return host;
    }

    // The XML written, after checking that its zip holds the same file.
    private static XElement Written(Host host, string name)
    {
        // The zip takes the XML's name with a .zip extension, so catalogo.xml gives catalogo.zip.
        // It must hold exactly one entry of that XML name, and that entry's text must match the
        // file on disk.
        using (var zip = ZipFile.OpenRead(host.PathOf(Path.ChangeExtension(name, "zip"))))
        using (var reader = new StreamReader(zip.Entries.Single(e => e.Name == name).Open()))
            Assert.Equal(File.ReadAllText(host.PathOf(name)), reader.ReadToEnd());
        // The XML is read only after the zip check, so a test gets its root only when both files
        // agree.
        return XDocument.Load(host.PathOf(name)).Root;
    }

    private static void Generate(Host host, string sheet, string fileName)
    {
        // Generar XML works on the active sheet, so the sheet is activated first.
        host.ExcelApp.ActiveWorkbook.Sheets[sheet].Activate();
        host.Click("Generar XML", fileName);
    }

    [Fact]
    public void Catalogo_WritesOneCtasPerRow()
    {
        using (var host = OpenWorkbook("Catálogo"))
        {
            // A1=2 matches the two rows filled at 14 and 15.
            host.Fill("Catálogo", "A1=2");
            host.FillRow("Catálogo", 14, "100", "1000", "Caja", "", "1", "D");
            // Column E names the parent account. Row 15 points at 1000, which becomes its
            // SubCtaDe, while row 14's empty E leaves the attribute off.
            host.FillRow("Catálogo", 15, "100.01", "1000-01", "Caja chica", "1000", "2", "D");

            Generate(host, "Catálogo", "catalogo.xml");

            Assert.Equal(new[] { Generado }, host.Messages);
            var root = Written(host, "catalogo.xml");
            XNamespace ns = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/CatalogoCuentas";
            Assert.Equal(ns + "Catalogo", root.Name);
            // The header values from OpenWorkbook reappear on the root, with Version fixed at 1.3.
            Assert.Equal(new[] { "1.3", "XAXX010101000", "01", "2025" }, new[] { "Version", "RFC", "Mes", "Anio" }.Select(a => (string)root.Attribute(a)));
            var ctas = root.Elements(ns + "Ctas").ToList();
            Assert.Equal(new[] { "1000", "1000-01" }, ctas.Select(c => (string)c.Attribute("NumCta")));
            Assert.Null(ctas[0].Attribute("SubCtaDe"));
            Assert.Equal("1000", (string)ctas[1].Attribute("SubCtaDe"));
        }
    }

    [Fact]
    public void Balanza_RefusesAnAccountAbsentFromTheCatalogo()
    {
        using (var host = OpenWorkbook("Balanza"))
        {
            // The catálogo holds only account 1000 in column C, and Balanza's column B is checked
            // against it.
            host.Fill("Catálogo", "A1=1");
            host.FillRow("Catálogo", 14, "100", "1000", "Caja", "", "1", "D");
            // G8=N becomes TipoEnvio; with it, no FechaModBal is written.
            host.Fill("Balanza", "G8=N", "A1=1");
            host.FillRow("Balanza", 14, "2000", "100", "50", "20", "130");

            Generate(host, "Balanza", "balanza.xml");

            // The row's own message comes before the closing error message, and no XML is left
            // behind.
            Assert.Equal(new[] { "El 'Número de Cuenta: 2000 no existe en el Catálogo de Cuentas, favor de verificar.", ConErrores }, host.Messages);
            Assert.False(File.Exists(host.PathOf("balanza.xml")));

            host.Messages.Clear();
            // An emptied account is refused the same way, with the number in the message simply
            // blank.
            host.Fill("Balanza", "B14=");
            Generate(host, "Balanza", "balanza.xml");
            Assert.Equal(new[] { "El 'Número de Cuenta:  no existe en el Catálogo de Cuentas, favor de verificar.", ConErrores }, host.Messages);

            host.Messages.Clear();
            // Once column B names a catálogo account the file is written. The row's columns B to F
            // become NumCta, SaldoIni, Debe, Haber and SaldoFin.
            host.Fill("Balanza", "B14=1000");
            Generate(host, "Balanza", "balanza.xml");

            Assert.Equal(new[] { Generado }, host.Messages);
            var root = Written(host, "balanza.xml");
            Assert.Equal("N", (string)root.Attribute("TipoEnvio"));
            Assert.Null(root.Attribute("FechaModBal"));
            var cuenta = Assert.Single(root.Elements());
            Assert.Equal(new[] { "1000", "100", "50", "20", "130" },
                new[] { "NumCta", "SaldoIni", "Debe", "Haber", "SaldoFin" }.Select(a => (string)cuenta.Attribute(a)));
        }
    }

    [Fact]
    public void AuxiliarCuentas_NestsEachDetalleInItsCuenta()
    {
        using (var host = OpenWorkbook("AuxiliarCuentas"))
        {
            host.Fill("Catálogo", "A1=1");
            host.FillRow("Catálogo", 14, "100", "1000", "Caja", "", "1", "D");
            // G8 and G9 become TipoSolicitud and NumOrden; G10 is left empty, so NumTramite is not
            // written.
            host.Fill("AuxiliarCuentas", "G8=AF", "G9=ABC6912345/12", "A1=1");
            host.FillRow("AuxiliarCuentas", 14, "1000", "Caja", "100", "150");
            // Both Detalle Aux rows carry 1000 in column B, the Cuenta they are nested in, and
            // they keep their sheet order.
            host.Fill("Detalle Aux", "A1=2");
            host.FillRow("Detalle Aux", 14, "1000", "2025-01-10", "P1", "Venta", "80", "0");
            host.FillRow("Detalle Aux", 15, "1000", "2025-01-20", "P2", "Pago", "0", "30");

            Generate(host, "AuxiliarCuentas", "auxiliar.xml");

            Assert.Equal(new[] { Generado }, host.Messages);
            var root = Written(host, "auxiliar.xml");
            Assert.Equal(new[] { "AF", "ABC6912345/12", null }, new[] { "TipoSolicitud", "NumOrden", "NumTramite" }.Select(a => (string)root.Attribute(a)));
            var cuenta = Assert.Single(root.Elements());
            Assert.Equal("Cuenta", cuenta.Name.LocalName);
            Assert.Equal(new[] { "1000", "Caja", "100", "150" }, new[] { "NumCta", "DesCta", "SaldoIni", "SaldoFin" }.Select(a => (string)cuenta.Attribute(a)));
            Assert.Equal(new[] { "2025-01-10|P1|Venta|80|0", "2025-01-20|P2|Pago|0|30" },
                cuenta.Elements().Select(d => string.Join("|", new[] { "Fecha", "NumUnIdenPol", "Concepto", "Debe", "Haber" }.Select(a => (string)d.Attribute(a)))));
        }
    }

    [Fact]
    public void AuxiliarFolios_NestsEachComprobanteInItsFolio()
    {
        using (var host = OpenWorkbook("AuxiliarFolios"))
        {
            // Here G10 carries the NumTramite and G9 stays empty.
            host.Fill("AuxiliarFolios", "G8=DE", "G10=AB123456789012", "A1=2");
            host.FillRow("AuxiliarFolios", 14, "P1", "2025-01-10");
            host.FillRow("AuxiliarFolios", 15, "P2", "2025-01-11");
            host.Fill("Comprobante Nacional", "A1=1");
            // Comprobante rows reach their folio through column B: P1 gets one national and one
            // foreign comprobante, and P2 gets one other-national comprobante.
            host.FillRow("Comprobante Nacional", 14, "P1", Uuid, "1160", "AAA010101AAA", "03", "MXN", "");
            host.Fill("Otro Comprobante Nacional", "A1=1");
            host.FillRow("Otro Comprobante Nacional", 14, "P2", "", "123", "500", "AAA010101AAA", "", "", "");
            host.Fill("Comprobante Extranjero", "A1=1");
            host.FillRow("Comprobante Extranjero", 14, "P1", "F-1", "TAX1", "200", "", "USD", "18.5");

            Generate(host, "AuxiliarFolios", "folios.xml");

            Assert.Equal(new[] { Generado }, host.Messages);
            var root = Written(host, "folios.xml");
            Assert.Equal("AB123456789012", (string)root.Attribute("NumTramite"));
            var folios = root.Elements().ToList();
            Assert.Equal(new[] { "P1", "P2" }, folios.Select(f => (string)f.Attribute("NumUnIdenPol")));
            // Within a folio, national comprobantes come before foreign ones.
            Assert.Equal(new[] { "ComprNal", "ComprExt" }, folios[0].Elements().Select(e => e.Name.LocalName));
            var nacional = folios[0].Elements().First();
            // Empty cells leave their attribute out, as with the blank TipCamb here, rather than
            // writing an empty value.
            Assert.Equal(new[] { Uuid, "1160", "AAA010101AAA", "03", "MXN", null },
                new[] { "UUID_CFDI", "MontoTotal", "RFC", "MetPagoAux", "Moneda", "TipCamb" }.Select(a => (string)nacional.Attribute(a)));
            var otro = Assert.Single(folios[1].Elements());
            // The blank Serie is likewise absent, while the folio number 123 and the amount 500
            // are kept.
            Assert.Equal(new[] { null, "123", "500" }, new[] { "CFD_CBB_Serie", "CFD_CBB_NumFol", "MontoTotal" }.Select(a => (string)otro.Attribute(a)));
        }
    }

    [Fact]
    public void AuxiliarFolios_WithABadRowBeforeAGoodOne_WritesNothing()
    {
        using (var host = OpenWorkbook("AuxiliarFolios"))
        {
            // One folio and two comprobantes for it: row 14 has the RFC abc, and row 15 is valid.
            host.Fill("AuxiliarFolios", "G8=DE", "G10=AB123456789012", "A1=1");
            host.FillRow("AuxiliarFolios", 14, "P1", "2025-01-10");
            host.Fill("Comprobante Nacional", "A1=2");
            host.FillRow("Comprobante Nacional", 14, "P1", Uuid, "1160", "abc", "", "", "");
            host.FillRow("Comprobante Nacional", 15, "P1", Uuid, "1160", "AAA010101AAA", "", "", "");

            Generate(host, "AuxiliarFolios", "folios.xml");

            // A bad comprobante row fails the whole file even though a valid row follows it.
            // Unlike the Balanza case, only the closing message is shown, and the row's fault is
            // left on the cell as a comment instead.
            Assert.Equal(new[] { ConErrores }, host.Messages);
            Assert.False(File.Exists(host.PathOf("folios.xml")));
            Assert.Equal("El formato de RFC no es válido", host.Cell("Comprobante Nacional", "E14").Comment);

            host.Messages.Clear();
            // The comprobante is fixed and moved to a new folio P2, and with A1=1 only its row 14
            // is counted. But C14 on AuxiliarFolios now holds a day/month/year date, which the
            // date rule refuses, so generation fails again.
            host.Fill("AuxiliarFolios", "A1=2", "C14=10/01/2025");
            host.FillRow("AuxiliarFolios", 15, "P2", "2025-01-11");
            host.Fill("Comprobante Nacional", "A1=1", "B14=P2", "E14=AAA010101AAA");
            Generate(host, "AuxiliarFolios", "folios.xml");
            Assert.Equal(new[] { ConErrores }, host.Messages);
            Assert.False(File.Exists(host.PathOf("folios.xml")));
        }
    }

    // Two pólizas, three transactions, one row on each comprobante sheet and an empty row left
    // on Cheque.
    private static Host OpenPolizaWorkbook()
    {
        // Póliza rows take a number, a date and a concept. Transacción rows point at their póliza
        // in column B and carry their own id, T1 to T3, in column H.
        var host = OpenWorkbook("Póliza");
        host.Fill("Póliza", "G8=AF", "G9=ABC6912345/12", "A1=2");
        host.FillRow("Póliza", 14, "P1", "2025-01-10", "Venta de contado");
        host.FillRow("Póliza", 15, "P2", "2025-01-11", "Pago a proveedor");
        host.Fill("Transacción", "A1=3");
        host.FillRow("Transacción", 14, "P1", "1000", "Caja", "Cobro", "1160", "0", "T1");
        host.FillRow("Transacción", 15, "P1", "4000", "Ventas", "Venta", "0", "1160", "T2");
        host.FillRow("Transacción", 16, "P2", "2000", "Proveedores", "Pago", "500", "0", "T3");
        // The comprobante and payment sheets point at a transaction id in column B. T1 gets a
        // national purchase and a transfer, T2 another national purchase and another payment
        // method, and T3 a foreign purchase and a cheque.
        host.Fill("Compra Nacional", "A1=1");
        host.FillRow("Compra Nacional", 14, "T1", Uuid, "AAA010101AAA", "1160", "MXN", "");
        host.Fill("Otra Compra Nacional", "A1=1");
        host.FillRow("Otra Compra Nacional", 14, "T2", "A", "77", "AAA010101AAA", "1160", "", "");
        host.Fill("Compra Extranjera", "A1=1");
        host.FillRow("Compra Extranjera", 14, "T3", "F-9", "", "500", "USD", "18.5");
        // A1=2 with only one row filled leaves row 15 empty; the successful generation shows that
        // an empty counted row is skipped without an error.
        host.Fill("Cheque", "A1=2");
        host.FillRow("Cheque", 14, "T3", "001", "002", "", "123456", "2025-01-11", "Proveedor", "AAA010101AAA", "500", "", "");
        host.Fill("Transferencia", "A1=1");
        host.FillRow("Transferencia", 14, "T1", "", "012", "", "654321", "014", "", "2025-01-10", "Cliente", "AAA010101AAA", "1160", "", "");
        host.Fill("Otro Método Pago", "A1=1");
        host.FillRow("Otro Método Pago", 14, "T2", "01", "2025-01-10", "Cliente", "AAA010101AAA", "1160", "", "");
        return host;
    }

    [Fact]
    public void Poliza_NestsComprobantesInTransaccionesInPolizas()
    {
        using (var host = OpenPolizaWorkbook())
        {
            Generate(host, "Póliza", "polizas.xml");

            Assert.Equal(new[] { Generado }, host.Messages);
            var root = Written(host, "polizas.xml");
            XNamespace ns = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo";
            Assert.Equal(ns + "Polizas", root.Name);
            // The root must use the PLZ prefix for the pólizas namespace, not just the namespace
            // itself.
            Assert.Equal("PLZ", root.GetPrefixOfNamespace(ns));
            Assert.Equal(new[] { "1.3", "XAXX010101000", "01", "2025", "AF", "ABC6912345/12", null },
                new[] { "Version", "RFC", "Mes", "Anio", "TipoSolicitud", "NumOrden", "NumTramite" }.Select(a => (string)root.Attribute(a)));
            var polizas = root.Elements(ns + "Poliza").ToList();
            Assert.Equal(new[] { "P1|2025-01-10|Venta de contado", "P2|2025-01-11|Pago a proveedor" },
                polizas.Select(p => string.Join("|", new[] { "NumUnIdenPol", "Fecha", "Concepto" }.Select(a => (string)p.Attribute(a)))));
            // Transactions sit under their póliza in sheet order: T1 and T2 under P1, and T3 alone
            // under P2.
            Assert.Equal(new[] { "1000", "4000" }, polizas[0].Elements(ns + "Transaccion").Select(t => (string)t.Attribute("NumCta")));
            var t3 = Assert.Single(polizas[1].Elements(ns + "Transaccion"));
            Assert.Equal(new[] { "2000", "Proveedores", "Pago", "500", "0" }, new[] { "NumCta", "DesCta", "Concepto", "Debe", "Haber" }.Select(a => (string)t3.Attribute(a)));
            // Inside a transaction the comprobante element comes before the payment element.
            Assert.Equal(new[] { "CompNal", "Transferencia" }, polizas[0].Elements().First().Elements().Select(e => e.Name.LocalName));
            Assert.Equal(new[] { "CompNalOtr", "OtrMetodoPago" }, polizas[0].Elements().Last().Elements().Select(e => e.Name.LocalName));
            Assert.Equal(new[] { "CompExt", "Cheque" }, t3.Elements().Select(e => e.Name.LocalName));
            var cheque = t3.Element(ns + "Cheque");
            // Blank cells, such as the foreign bank and the currency, yield no attribute.
            Assert.Equal(new[] { "001", "002", null, "123456", "2025-01-11", "Proveedor", "AAA010101AAA", "500", null },
                new[] { "Num", "BanEmisNal", "BanEmisExt", "CtaOri", "Fecha", "Benef", "RFC", "Monto", "Moneda" }.Select(a => (string)cheque.Attribute(a)));
            Assert.Equal(new[] { "F-9", null, "500", "USD", "18.5" },
                new[] { "NumFactExt", "TaxID", "MontoTotal", "Moneda", "TipCamb" }.Select(a => (string)t3.Element(ns + "CompExt").Attribute(a)));
        }
    }

    [Fact]
    public void Poliza_WithUnknownReferences_WritesNothingAndSaysWhich()
    {
        using (var host = OpenPolizaWorkbook())
        {
            // The cheque now names T9, which no transaction has. The message names both the id and
            // the sheet it came from, and nothing is written.
            host.Fill("Cheque", "B14=T9");
            Generate(host, "Póliza", "polizas.xml");

            Assert.Equal(new[] { "El numero de Transacción T9 en la seccion de Cheque no existe, favor de verificar", ConErrores }, host.Messages);
            Assert.False(File.Exists(host.PathOf("polizas.xml")));

            host.Messages.Clear();
            // T3's row now also carries T1, so that id is duplicated. Cheque still names T9, but
            // the duplicate is the first message shown.
            host.Fill("Transacción", "H16=T1");
            Generate(host, "Póliza", "polizas.xml");
            Assert.Equal("El numero de Transacción T1 se encuentra duplicado, favor de verificar", host.Messages.First());

            host.Messages.Clear();
            // Row 16 now points at a póliza that does not exist. The earlier bad values stay in
            // place, so only the first message is checked, and the missing póliza now comes ahead
            // of the duplicate.
            host.Fill("Transacción", "B16=P7");
            Generate(host, "Póliza", "polizas.xml");
            Assert.Equal("El numero de Poliza P7 en la seccion de Transacción no existe, favor de verificar", host.Messages.First());
            Assert.False(File.Exists(host.PathOf("polizas.xml")));
        }
    }
}
