using ExcelAddin.Comun;

namespace ExcelAddin.Balanza
{
    /// <summary>
    /// Holds the header of one trial balance: submission type and modification date, both plain
    /// strings.
    /// </summary>
    public class BalanzaMain : DocumentBase

    {

        #region "Propiedades"

        private string _tipoEnvio;
        private string _fechaModif;

        #region "Información general"

        public string TipoEnvio { get { return _tipoEnvio; } set { _tipoEnvio = value; } }
        public string FechaModif { get { return _fechaModif; } set { _fechaModif = value; } }

        #endregion

        #endregion

    }

}
