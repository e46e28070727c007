/*
 * Enters values into single rows of a freshly opened template and checks how each cell is marked:
 * red with a comment naming the rule it broke, or light blue with no comment. The cases cover text
 * lengths, the catálogo's level, nature and subaccount, repeated keys, dates, RFCs, amounts and
 * numbers, and rows far below the header.
 */
using System.Drawing;
using Xunit;

// The row rules, checked as a user types a row: each enter validates the whole row.
public class ValidatorsTests
{
    private static readonly Color Red = Color.FromArgb(255, 0, 0);
    private static readonly Color LightBlue = Color.FromArgb(204, 236, 255);

    private static void AssertCell(Host host, string sheet, string address, string comment)
    {
        // A null comment means the cell must be accepted, light blue and with no comment at all;
        // any text means red with exactly that comment.
        Assert.Equal(comment == null ? LightBlue : Red, host.Cell(sheet, address).Interior.Color);
        Assert.Equal(comment, host.Cell(sheet, address).Comment);
    }

    [Fact]
    public void Catalogo_TextLevelNatureAndSubaccount()
    {
        using (var host = new Host())
        {
            host.OpenTemplate();
            // C14 is never entered, yet it is flagged as missing. B14 is 51 characters, one over
            // its limit, and E14 names an account absent from the catálogo.
            host.Enter("Catálogo", "A1=1", "B14=" + new string('x', 51), "D14=Caja", "E14=9999", "F14=0", "G14=X");

            AssertCell(host, "Catálogo", "B14", "Se requiere un texto de 1 a 50 caracteres.");
            AssertCell(host, "Catálogo", "C14", "Se requiere un texto de 1 a 100 caracteres.");
            AssertCell(host, "Catálogo", "D14", null);
            AssertCell(host, "Catálogo", "E14", "La subcuenta no existe en el catálogo.");
            AssertCell(host, "Catálogo", "F14", "El nivel debe ser un número entero mayor o igual a 1.");
            AssertCell(host, "Catálogo", "G14", "La naturaleza debe ser D o A.");

            // Clearing E14 is accepted, so the subaccount is optional; level 1 is the smallest
            // valid level and A is the other allowed nature.
            host.Enter("Catálogo", "B14=100", "C14=1000", "E14=", "F14=1", "G14=A");

            foreach (var cell in new[] { "B14", "C14", "E14", "F14", "G14" }) AssertCell(host, "Catálogo", cell, null);
        }
    }

    // The address handed on is the cell below the edit: C80 or G90 names no header cell.
    [Fact]
    public void RowsBelowTheHeader_WithAnAddressThatBeginsLikeAHeaderCell_AreChecked()
    {
        using (var host = new Host())
        {
            host.OpenTemplate();
            // 101 characters is one over the C-column limit of 100.
            host.Enter("Catálogo", "C79=" + new string('x', 101));
            AssertCell(host, "Catálogo", "C79", "Se requiere un texto de 1 a 100 caracteres.");
            host.Enter("Cheque", "G89=15/01/2025");
            AssertCell(host, "Cheque", "G89", "La Fecha es inválida (aaaa-mm-dd).");
        }
    }

    [Fact]
    public void RepeatedKeys_AreRefused()
    {
        using (var host = new Host())
        {
            host.OpenTemplate();
            host.Fill("Catálogo", "A1=2");
            host.FillRow("Catálogo", 14, "100", "1000", "Caja", "", "1", "D");
            // Row 15 repeats row 14's C value 1000, so it is refused.
            host.Enter("Catálogo", "B15=100", "C15=1000", "D15=Caja", "F15=1", "G15=D");
            AssertCell(host, "Catálogo", "C15", "El valor se repite en la hoja.");

            host.Fill("Transacción", "A1=2");
            host.FillRow("Transacción", 14, "P1", "1000", "Caja", "Venta", "100", "0", "T1");
            // Row 15 repeats account 1000 under the same póliza P1.
            host.Enter("Transacción", "B15=P1", "C15=1000", "D15=Caja", "E15=Venta", "F15=0", "G15=100", "H15=T2");
            AssertCell(host, "Transacción", "C15", "La cuenta se repite en la póliza.");
            // Moving row 15 to póliza P2 clears the refusal, so the account only has to be unique
            // within a póliza.
            host.Enter("Transacción", "B15=P2");
            AssertCell(host, "Transacción", "C15", null);
        }
    }

    [Fact]
    public void Cheque_RfcAmountAndDate()
    {
        using (var host = new Host())
        {
            host.OpenTemplate();
            // E14 is left blank and still accepted. The date is in day/month/year form, I14 is no
            // RFC, J14 is above the amount range and L14 is not a number.
            host.Enter("Cheque", "B14=T1", "C14=001", "D14=002", "F14=123456", "G14=15/01/2025", "H14=Proveedor", "I14=abc", "J14=10000000000000000000000", "L14=x");

            AssertCell(host, "Cheque", "E14", null);
            AssertCell(host, "Cheque", "G14", "La Fecha es inválida (aaaa-mm-dd).");
            AssertCell(host, "Cheque", "I14", "El formato de RFC no es válido");
            AssertCell(host, "Cheque", "J14", "Se requiere un importe entre -9999999999999999999999 y 9999999999999999999999.");
            AssertCell(host, "Cheque", "L14", "Se requiere un número.");

            // A negative amount with cents and a decimal number are both accepted.
            host.Enter("Cheque", "G14=2025-01-15", "I14=AAA010101AAA", "J14=-500.25", "L14=18.5");

            foreach (var cell in new[] { "G14", "I14", "J14", "L14" }) AssertCell(host, "Cheque", cell, null);
        }
    }
}
