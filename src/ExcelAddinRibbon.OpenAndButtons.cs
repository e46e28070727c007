using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Linq.Expressions;
using Excel = Microsoft.Office.Interop.Excel;
using ExcelAddIn.Properties;
using System.Resources;
using ExcelAddIn.Comun;

namespace ExcelAddIn
{
    public partial class ExcelAddinRibbon : RibbonBase
    {
		public void Application_WorkbookOpen(Microsoft.Office.Interop.Excel.Workbook Wb)
		{
			// Check if the file is a Contabilidad file
			try
			{
				var Keywords = Wb.BuiltinDocumentProperties("Keywords").Value.Split(';');
				// Both keywords are required: the first must equal "CE" exactly, the second "MS"
				// after trimming. A workbook with fewer than two keywords or no Keywords property
				// throws here. Any other workbook is saved as .xlsx.
				Globals.ThisAddIn.Application.DefaultSaveFormat = XlFileFormat.xlOpenXMLWorkbook;
				if (Keywords[0].ToString() == "CE" && Keywords[1].ToString().Trim() == "MS")
				{
					Globals.ThisAddIn.Application.DefaultSaveFormat = XlFileFormat.xlOpenXMLTemplateMacroEnabled;
					IsContabilidad = true;
					SuscribeEvents();
				}

			}
			catch (Exception)
			{
				// Any failure while reading the keywords resets saving to the plain workbook
				// format.
				Globals.ThisAddIn.Application.DefaultSaveFormat = XlFileFormat.xlOpenXMLWorkbook;
			}
		}

		private void btnValidaXsd_Click(object sender, RibbonControlEventArgs e)
		{
			GenerateXml();
		}

		private void btnTemplate_Click(object sender, RibbonControlEventArgs e)
		{
			// Save the template on a system path
			var saveDialog = new System.Windows.Forms.SaveFileDialog();
			saveDialog.Filter = "Archivos Xltm | *.xltm";
			saveDialog.DefaultExt = "xltm";
			if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				xltPath = saveDialog.FileName;
				Comun.Tools.SaveStreamToFile(saveDialog.FileName, Properties.Resources.ExcelTemplate);
			}
			else
				return;

			// Open the template as Excel file on a new window
			try
			{
				// Failures are ignored.
				Globals.ThisAddIn.Application.Workbooks.Open(xltPath);
			}
			catch (Exception)
			{
			}
		}

		private void ChangeSheet(string sheetName)
		{
			Globals.ThisAddIn.Application.ActiveWorkbook.Sheets[sheetName].Activate();
			// The sheet field is only updated after activation succeeds.
			sheet = Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;
		}
	}
}
