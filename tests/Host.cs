// Starts the add-in on the stand-in Excel as the example host does, and answers its dialogs from a
// timer on the test's own thread: a save dialog gets the next file name queued, a message box is
// read and closed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ExcelAddIn;
using Microsoft.Office.Tools.Excel;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal sealed class Host : IDisposable
{
    public readonly Excel.Application ExcelApp = new Excel.Application();
    public readonly ThisAddIn AddIn;
    public readonly List<string> Messages = new List<string>();
    public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly Queue<string> fileNames = new Queue<string>();
    private readonly Timer timer = new Timer { Interval = 50 };

    public Host()
    {
        Directory.CreateDirectory(Folder);
        AddIn = new ThisAddIn(new ApplicationFactory(), ExcelApp);
        AddIn.Start();
        timer.Tick += Answer;
        timer.Start();
    }

    public string PathOf(string name) => Path.Combine(Folder, name);

    /// <summary>Opens a copy of the template, a tagged accounting workbook.</summary>
    public Excel.Workbook OpenTemplate(string name = "libro.xltm")
    {
        File.Copy("ExcelTemplate.xltm", PathOf(name));
        return ExcelApp.Workbooks.Open(PathOf(name));
    }

    /// <summary>Presses a ribbon button; a save dialog that it shows gets fileName.</summary>
    public void Click(string label, string fileName = null)
    {
        if (fileName != null) fileNames.Enqueue(PathOf(fileName));
        AddIn.RibbonObjects[0].PerformClick(label);
    }

    /// <summary>Goes to the sheet and types each "CELL=TEXT" as a user does.</summary>
    public void Enter(string sheet, params string[] cells)
    {
        ExcelApp.ActiveWorkbook.Sheets[sheet].Activate();
        foreach (var cell in cells.Select(c => c.Split(new[] { '=' }, 2)))
        {
            ExcelApp.Select(cell[0]);
            ExcelApp.Type(cell[1]);
        }
    }

    /// <summary>Sets each "CELL=TEXT" of a sheet without raising any event.</summary>
    public void Fill(string sheet, params string[] cells)
    {
        foreach (var cell in cells.Select(c => c.Split(new[] { '=' }, 2)))
            ExcelApp.ActiveWorkbook.Sheets[sheet].Range[cell[0]].Value = cell[1] == "" ? null : cell[1];
    }

    /// <summary>Sets a data row of a sheet from column B on, without raising any event.</summary>
    public void FillRow(string sheet, int row, params string[] values)
    {
        Fill(sheet, values.Select((v, i) => $"{(char)('B' + i)}{row}={v}").ToArray());
    }

    public Excel.Range Cell(string sheet, string address) => ExcelApp.ActiveWorkbook.Sheets[sheet].Range[address];

    private void Answer(object sender, EventArgs e)
    {
        var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
        if (form == null) return;
        var controls = form.Controls.Cast<Control>().ToList();
        var fileName = controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
        if (fileName == null)
        {
            Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
            controls.OfType<Button>().First().PerformClick();
        }
        else if (fileNames.Count == 0)
            controls.OfType<Button>().First(b => b.Text == "Cancel").PerformClick();
        else
        {
            fileName.Text = fileNames.Dequeue();
            controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
        }
    }

    public void Dispose()
    {
        timer.Dispose();
        Directory.Delete(Folder, true);
    }
}
