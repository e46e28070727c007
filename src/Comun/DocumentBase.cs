namespace ExcelAddin.Comun
{
    /// <summary>
    /// Header data shared by every electronic-accounting document: version, RFC, month and year.
    /// </summary>
    public class DocumentBase
    {

        #region "Propiedades"

        private string _version;
        private string _rfc;
        private string _mes;
        private string _ano;

        #region "Información general"

        public string Version { get { return _version; } set { _version = value; } }
        public string Rfc { get { return _rfc; } set { _rfc = value; } }
        public string Mes { get { return _mes; } set { _mes = value; } }
        public string Ano { get { return _ano; } set { _ano = value; } }

        #endregion

        #endregion

    }

}
