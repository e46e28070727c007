using System.IO;

namespace ExcelAddIn.Properties
{
    /// <summary>
    /// The add-in's embedded resources.
    /// </summary>
    internal class Resources
    {
        /// <summary>The accounting workbook template (.xltm).</summary>
        internal static Stream ExcelTemplate => typeof(Resources).Assembly.GetManifestResourceStream("ExcelAddIn.Resources.ExcelTemplate.xltm");
    }
}
