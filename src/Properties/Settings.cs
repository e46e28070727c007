/*
 * Reads the add-in's application-scoped settings through ApplicationSettingsBase. Each property
 * looks up its own name and, when the configuration holds no value for it, falls back to the
 * DefaultSettingValue beside it. The properties have no setters, as application-scoped settings
 * are read-only at run time, and all of them are reached through the single Default instance.
 */
using System.Configuration;

namespace ExcelAddIn.Properties
{
    /// <summary>
    /// The add-in's settings: the SAT electronic-accounting version 1.3 namespaces and schema
    /// locations, and the range of amounts that the validators accept.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [ApplicationScopedSetting, DefaultSettingValue("1.3")]
        public string AddInVersion => (string)this["AddInVersion"];

        /// <summary>
        /// The XML Schema instance namespace, which GeneratePoliza declares under the xsi prefix to
        /// write schemaLocation.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("http://www.w3.org/2001/XMLSchema-instance")]
        public string Namespace => (string)this["Namespace"];

        [ApplicationScopedSetting, DefaultSettingValue("http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/CatalogoCuentas")]
        public string CatalogoCuentasNamespace => (string)this["CatalogoCuentasNamespace"];

        [ApplicationScopedSetting, DefaultSettingValue("http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/CatalogoCuentas/CatalogoCuentas_1_3.xsd")]
        public string CatalogoCuentasXSD => (string)this["CatalogoCuentasXSD"];

        [ApplicationScopedSetting, DefaultSettingValue("http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/BalanzaComprobacion")]
        public string BalanzaComprobacionNamespace => (string)this["BalanzaComprobacionNamespace"];

        [ApplicationScopedSetting, DefaultSettingValue("http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/BalanzaComprobacion/BalanzaComprobacion_1_3.xsd")]
        public string BalanzaComprobacionXSD => (string)this["BalanzaComprobacionXSD"];

        /// <summary>
        /// GeneratePoliza writes this namespace and PolizasPeriodoXSD into schemaLocation as one
        /// namespace-and-XSD pair.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
        public string PolizasPeriodoNamespace => (string)this["PolizasPeriodoNamespace"];

        [ApplicationScopedSetting, DefaultSettingValue("http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo/PolizasPeriodo_1_3.xsd")]
        public string PolizasPeriodoXSD => (string)this["PolizasPeriodoXSD"];

        [ApplicationScopedSetting, DefaultSettingValue("http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/AuxiliarCtas")]
        public string AuxiliarCtasNamespace => (string)this["AuxiliarCtasNamespace"];

        [ApplicationScopedSetting, DefaultSettingValue("http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/AuxiliarCtas/AuxiliarCtas_1_3.xsd")]
        public string AuxiliarCtasXSD => (string)this["AuxiliarCtasXSD"];

        [ApplicationScopedSetting, DefaultSettingValue("http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/AuxiliarFolios")]
        public string AuxiliarFoliosNamespace => (string)this["AuxiliarFoliosNamespace"];

        [ApplicationScopedSetting, DefaultSettingValue("http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/AuxiliarFolios/AuxiliarFolios_1_3.xsd")]
        public string AuxiliarFoliosXSD => (string)this["AuxiliarFoliosXSD"];

        // Whole numbers, so that they parse in any culture.
        [ApplicationScopedSetting, DefaultSettingValue("-9999999999999999999999")]
        public string ImporteMinimo => (string)this["ImporteMinimo"];

        /// <summary>
        /// 22 digits exceed long's 19 but fit within decimal's 28, so both bounds parse as decimal
        /// and not as long.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("9999999999999999999999")]
        public string ImporteMaximo => (string)this["ImporteMaximo"];
    }
}
