/*
 * Keeps three string values, TipoSolicitud, NumOrden and NumTramite, as get/set properties over
 * private fields in a DocumentBase subclass.
 */
using Excel = Microsoft.Office.Interop.Excel;
using ExcelAddin.Comun;

namespace ExcelAddin.Poliza
{
    public class PolizaMain : DocumentBase

    {

        #region "Propiedades"

        private string _tipoSolicitud;
        private string _numOrden;
        private string _numTramite;

        #region "Información general"
        
        /// <summary>
        /// Setters store any value unchanged, null included, and each getter returns null until its
        /// setter has run.
        /// </summary>
        public string TipoSolicitud { get { return _tipoSolicitud; } set { _tipoSolicitud = value; } }
        public string NumOrden { get { return _numOrden; } set { _numOrden = value; } }
        public string NumTramite { get { return _numTramite; } set { _numTramite = value; } }

        #endregion

        #endregion

        #region "Métodos"


        #endregion

    }

}
