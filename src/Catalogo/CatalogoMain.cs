using ExcelAddin.Comun;

namespace ExcelAddin.Catalogo
{
    /// <summary>
    /// Holds the header of the chart of accounts; it has no data beyond the common header.
    /// </summary>
    public class CatalogoMain : DocumentBase
    {
    }

}
