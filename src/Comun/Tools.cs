using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ExcelAddIn.Comun
{
    public static class Tools
    {
        /// <summary>
        /// The address of one row between two columns, e.g. GetRange(14, "G", "B") is "B14:G14".
        /// </summary>
        public static string GetRange(int row, string lastColumn, string firstColumn)
        {
            return string.Format("{0}{1}:{2}{1}", firstColumn, row, lastColumn);
        }

        /// <summary>
        /// The text of one cell, empty when the cell is; a date is written as aaaa-mm-dd.
        /// </summary>
        public static string GetValue(string cell, dynamic sheet)
        {
            object value = sheet.Range[cell].Value;
            return value is DateTime date ? date.ToString("yyyy-MM-dd") : value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// True for a row with no value in columns 1 to lastIndex: such a row may be left empty.
        /// </summary>
        public static bool IsOptional(Array values, int lastIndex, dynamic sheet)
        {
            return Enumerable.Range(1, lastIndex).All(i => string.IsNullOrWhiteSpace(values.GetValue(1, i)?.ToString()));
        }

        /// <summary>
        /// Writes the file beside itself as a .zip holding it, replacing an earlier .zip when
        /// overwrite is true.
        /// </summary>
        public static void Compress(string fileName, bool overwrite)
        {
            var zipName = Path.ChangeExtension(fileName, "zip");
            if (overwrite && File.Exists(zipName)) File.Delete(zipName);
            using (var zip = ZipFile.Open(zipName, ZipArchiveMode.Create))
                zip.CreateEntryFromFile(fileName, Path.GetFileName(fileName));
        }

        public static void SaveStreamToFile(string fileName, Stream stream)
        {
            using (stream)
            using (var file = File.Create(fileName))
                stream.CopyTo(file);
        }

        /// <summary>
        /// The document's text when every auxiliar:Cuenta holds at least one DetalleAux; an empty
        /// string when one does not.
        /// </summary>
        public static string VerifyChildNodesAuxiliar(XDocument doc, XmlNamespaceManager manager)
        {
            return doc.XPathSelectElements("//auxiliar:Cuenta[not(auxiliar:DetalleAux)]", manager).Any() ? string.Empty : doc.ToString();
        }
    }
}
