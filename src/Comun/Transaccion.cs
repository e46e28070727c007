namespace ExcelAddIn.Comun
{
    /// <summary>
    /// One line of a journal entry, as far as its key goes: the póliza it belongs to and its
    /// account.
    /// </summary>
    public class Transaccion
    {

        #region "Propiedades"

        private string _numPoliza;
        private string _numCta;

        public string NumPoliza { get { return _numPoliza; } set { _numPoliza = value; } }
        public string NumCta { get { return _numCta; } set { _numCta = value; } }

        #endregion

    }

}
