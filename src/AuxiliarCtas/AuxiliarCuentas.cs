using ExcelAddin.Poliza;

namespace ExcelAddin.AuxiliarCtas
{
    /// <summary>
    /// Holds the header of the account and folio ledgers, whose request data (request type, order
    /// number and procedure number) is the póliza's.
    /// </summary>
    public class AuxiliarCuentas : PolizaMain
    {
    }

}
