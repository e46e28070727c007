// Example host: does Excel's part and no more. It creates the stand-in Excel, starts the add-in as
// the VSTO runtime would, then reads one command a line (from the keyboard or a file piped in) and
// prints what Excel would show after each.
using System;
using System.Linq;
using ExcelAddIn;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;

internal static class Program
{
    private const string Help = "open PATH | sheet NAME | select CELL | enter CELL TEXT | show CELL | click LABEL | save | close | quit";

    [STAThread]
    private static void Main()
    {
        var excel = new Application();
        var addIn = new ThisAddIn(new ApplicationFactory(), excel);
        // Start raises Startup, so the ribbon's handlers are subscribed before the first command
        // is read.
        addIn.Start();
        Console.WriteLine("Excel (stand-in) with the add-in started. " + Help);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splitting into at most two parts keeps the spaces inside the argument. "enter C8
            // Hola mundo" gives the command enter and the argument "C8 Hola mundo", which enter
            // splits again into cell C8 and the text "Hola mundo".
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            var argument = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    // continue skips the status line, so a blank input line prints nothing.
                    case "": continue;
                    case "quit": return;
                    case "open": excel.Workbooks.Open(argument); break;
                    case "sheet": excel.ActiveWorkbook.Sheets[argument].Activate(); break;
                    case "select": excel.Select(argument); break;
                    case "enter":
                        var cell = argument.Split(new[] { ' ' }, 2);
                        excel.Select(cell[0]);
                        excel.Type(cell.Length > 1 ? cell[1] : "");
                        break;
                    case "show":
                        var range = excel.ActiveWorkbook.ActiveSheet.Range[argument];
                        Console.WriteLine($"{range.Address} = {range.Value ?? "(vacía)"}; color {Describe(range.Interior.Color)}; comentario: {range.Comment ?? "(ninguno)"}");
                        break;
                    // Clicks go to the first ribbon object, the only one that CreateRibbonObjects
                    // returns.
                    case "click": addIn.RibbonObjects.First().PerformClick(argument); break;
                    case "save": excel.ActiveWorkbook.Save(); break;
                    case "close": excel.ActiveWorkbook.Close(); break;
                    default: Console.WriteLine(Help); break;
                }
            }
            catch (Exception ex)
            {
                // A failing command prints its message, and the loop goes on to the next line.
                Console.WriteLine("Error: " + ex.Message);
            }
            // The status line follows every command, including failed ones.
            var workbook = excel.ActiveWorkbook;
            Console.WriteLine(workbook == null
                ? $"[sin libro abierto] formato al guardar: {excel.DefaultSaveFormat}"
                : $"[{workbook.Name} / {workbook.ActiveSheet.Name} / {excel.ActiveCell?.Address}] formato al guardar: {excel.DefaultSaveFormat}");
        }
    }

    private static string Describe(System.Drawing.Color color)
    {
        // Color.Empty marks a cell that was never painted.
        return color.IsEmpty ? "ninguno" : $"({color.R}, {color.G}, {color.B})";
    }
}
