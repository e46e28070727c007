// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel): Excel does not run here. It
// holds only the members that the add-in calls, plus the few that the example host uses to do a
// user's part (Select, Type). Workbooks are read from real .xlsx/.xltm files with DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlOpenXMLWorkbook = 51, xlOpenXMLTemplateMacroEnabled = 53 }

    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_SheetActivateEventHandler(object Sh);
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);
    public delegate void DocEvents_ChangeEventHandler(Range Target);

    public class Application
    {
        public Application() { Workbooks = new Workbooks(this); }

        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get; internal set; }
        public Range ActiveCell { get; internal set; }
        public XlFileFormat DefaultSaveFormat { get; set; } = XlFileFormat.xlOpenXMLWorkbook;

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_SheetActivateEventHandler SheetActivate;
        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;

        /// <summary>Selects a cell of the active sheet, as a click on it does.</summary>
        public void Select(string address)
        {
            var sheet = ActiveWorkbook.ActiveSheet;
            ActiveCell = sheet.Range[address];
            SheetSelectionChange?.Invoke(sheet, ActiveCell);
        }

        /// <summary>Types text into the active cell and presses Enter: the text is stored, the
        /// active cell moves one row down, then the sheet's Change is raised.</summary>
        public void Type(string text)
        {
            var edited = ActiveCell;
            edited.Value = text;
            ActiveCell = edited.Worksheet.Cells[edited.Row + 1, edited.Column];
            edited.Worksheet.RaiseChange(edited);
            SheetSelectionChange?.Invoke(edited.Worksheet, ActiveCell);
        }

        internal void RaiseWorkbookOpen(Workbook wb) => WorkbookOpen?.Invoke(wb);
        internal void RaiseSheetActivate(Worksheet sheet) => SheetActivate?.Invoke(sheet);
        internal bool RaiseBeforeSave(Workbook wb)
        {
            var cancel = false;
            WorkbookBeforeSave?.Invoke(wb, false, ref cancel);
            return cancel;
        }
        internal bool RaiseBeforeClose(Workbook wb)
        {
            var cancel = false;
            WorkbookBeforeClose?.Invoke(wb, ref cancel);
            return cancel;
        }
    }

    public class Workbooks : List<Workbook>
    {
        private readonly Application application;

        internal Workbooks(Application application) { this.application = application; }

        /// <summary>Reads the file, makes it the active workbook with its first sheet active and
        /// raises WorkbookOpen.</summary>
        public Workbook Open(string Filename)
        {
            var workbook = new Workbook(application, Filename);
            using (var document = SpreadsheetDocument.Open(Filename, false))
            {
                workbook.Keywords = document.PackageProperties.Keywords;
                var part = document.WorkbookPart;
                var strings = part.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().Select(s => s.InnerText).ToList();
                foreach (var entry in part.Workbook.Sheets.Elements<Sheet>())
                {
                    var sheet = new Worksheet(workbook, entry.Name.Value);
                    var data = ((WorksheetPart)part.GetPartById(entry.Id.Value)).Worksheet;
                    foreach (var cell in data.Descendants<Cell>().Where(c => c.CellValue != null || c.InlineString != null))
                        sheet.Range[cell.CellReference.Value].Value = ReadValue(part, strings, cell);
                    workbook.Sheets.Add(sheet);
                }
            }
            Add(workbook);
            application.ActiveWorkbook = workbook;
            workbook.ActiveSheet = workbook.Sheets[1];
            application.ActiveCell = workbook.ActiveSheet.Range["A1"];
            application.RaiseWorkbookOpen(workbook);
            return workbook;
        }

        private static object ReadValue(WorkbookPart part, List<string> strings, Cell cell)
        {
            var text = cell.CellValue?.Text;
            var type = cell.DataType?.Value;
            if (type == CellValues.SharedString) return strings[int.Parse(text)];
            if (type == CellValues.InlineString) return cell.InlineString.InnerText;
            if (type == CellValues.Boolean) return text == "1";
            if (type == CellValues.String || type == CellValues.Error) return text;
            var number = double.Parse(text, CultureInfo.InvariantCulture);
            return IsDate(part, cell) ? (object)DateTime.FromOADate(number) : number;
        }

        // A number is a date when its style's number format is a built-in date format or a custom
        // one with day or year parts.
        private static bool IsDate(WorkbookPart part, Cell cell)
        {
            var styles = part.WorkbookStylesPart?.Stylesheet;
            if (cell.StyleIndex == null || styles?.CellFormats == null) return false;
            var format = (CellFormat)styles.CellFormats.ElementAt((int)cell.StyleIndex.Value);
            var id = format.NumberFormatId?.Value ?? 0;
            if ((id >= 14 && id <= 22) || (id >= 45 && id <= 47)) return true;
            var custom = styles.NumberingFormats?.Elements<NumberingFormat>().FirstOrDefault(f => f.NumberFormatId.Value == id);
            return custom != null && Regex.IsMatch(custom.FormatCode.Value, "[dy]", RegexOptions.IgnoreCase);
        }
    }

    public class Workbook
    {
        private readonly Application application;

        internal Workbook(Application application, string fullName)
        {
            this.application = application;
            FullName = fullName;
            Sheets = new Sheets();
        }

        public string FullName { get; }
        public string Name => System.IO.Path.GetFileName(FullName);
        public Sheets Sheets { get; }
        public Worksheet ActiveSheet { get; internal set; }
        public Application Application => application;
        internal string Keywords { get; set; }

        public DocumentProperty BuiltinDocumentProperties(string name)
        {
            if (name != "Keywords") throw new ArgumentException(name);
            return new DocumentProperty(Keywords);
        }

        /// <summary>Raises WorkbookBeforeSave; the stand-in keeps edits in memory only.</summary>
        public void Save() => application.RaiseBeforeSave(this);

        /// <summary>Raises WorkbookBeforeClose and, unless cancelled, closes the workbook.</summary>
        public void Close()
        {
            if (application.RaiseBeforeClose(this)) return;
            application.Workbooks.Remove(this);
            application.ActiveWorkbook = application.Workbooks.LastOrDefault();
            application.ActiveCell = application.ActiveWorkbook?.ActiveSheet.Range["A1"];
        }
    }

    public class Sheets : List<Worksheet>
    {
        /// <summary>
        /// A missing name throws InvalidOperationException here, whereas Excel raises a COM error.
        /// </summary>
        public Worksheet this[string name] => this.First(s => s.Name == name);

        /// <summary>1-based, as Excel counts sheets.</summary>
        public new Worksheet this[int index] => base[index - 1];
    }

    public class Worksheet
    {
        private readonly Dictionary<(int, int), CellData> cells = new Dictionary<(int, int), CellData>();

        internal Worksheet(Workbook parent, string name)
        {
            Parent = parent;
            Name = name;
            Range = new SheetRanges(this);
        }

        public Workbook Parent { get; }
        public string Name { get; set; }
        public SheetRanges Range { get; }
        public SheetRanges Cells => Range;
        public bool ProtectContents { get; private set; }

        public event DocEvents_ChangeEventHandler Change;

        /// <summary>
        /// Activate always selects A1 here, whereas Excel restores the cell last selected on that
        /// sheet.
        /// </summary>
        public void Activate()
        {
            Parent.ActiveSheet = this;
            Parent.Application.ActiveCell = Range["A1"];
            Parent.Application.RaiseSheetActivate(this);
        }

        /// <summary>
        /// Protect only sets ProtectContents here, so values, colors and comments can still be
        /// written. Excel refuses edits to locked cells of a protected sheet and also takes a
        /// password and options.
        /// </summary>
        public void Protect() => ProtectContents = true;
        public void Unprotect() => ProtectContents = false;

        internal void RaiseChange(Range target) => Change?.Invoke(target);

        internal CellData Cell(int row, int column)
        {
            var key = (row, column);
            if (!cells.TryGetValue(key, out var cell)) cells[key] = cell = new CellData();
            return cell;
        }
    }

    /// <summary>What Worksheet.Range[...] and Worksheet.Cells[row, column] index.</summary>
    public class SheetRanges
    {
        private readonly Worksheet sheet;

        internal SheetRanges(Worksheet sheet) { this.sheet = sheet; }

        /// <summary>"C8", "$C$8" or "B14:G14".</summary>
        public Range this[string address]
        {
            get
            {
                var corners = address.Replace("$", "").Split(':').Select(ParseCell).ToArray();
                var last = corners[corners.Length - 1];
                return new Range(sheet, corners[0].Item1, corners[0].Item2, last.Item1, last.Item2);
            }
        }

        public Range this[int row, int column] => new Range(sheet, row, column, row, column);

        private static (int, int) ParseCell(string cell)
        {
            var match = Regex.Match(cell.ToUpperInvariant(), "^([A-Z]+)([0-9]+)$");
            if (!match.Success) throw new ArgumentException("Dirección no válida: " + cell);
            var column = match.Groups[1].Value.Aggregate(0, (n, c) => n * 26 + c - 'A' + 1);
            return (int.Parse(match.Groups[2].Value), column);
        }
    }

    internal class CellData
    {
        public object Value;
        public System.Drawing.Color Color = System.Drawing.Color.Empty;
        public string Comment;
    }

    public class Range
    {
        private readonly int bottom, right;

        internal Range(Worksheet sheet, int top, int left, int bottom, int right)
        {
            Worksheet = sheet;
            Row = top;
            Column = left;
            this.bottom = bottom;
            this.right = right;
        }

        public Worksheet Worksheet { get; }
        public int Row { get; }
        public int Column { get; }
        public Range Cells => this;

        /// <summary>A cell of this range, 1-based and relative to its top left corner.</summary>
        public Range this[int row, int column] => new Range(Worksheet, Row + row - 1, Column + column - 1, Row + row - 1, Column + column - 1);

        public string Address => Worksheet.Cells[Row, Column].CellAddress() + (bottom == Row && right == Column ? "" : ":" + Worksheet.Cells[bottom, right].CellAddress());

        /// <summary>One cell's value, or a 1-based object[,] for several cells, as Excel gives them.</summary>
        public dynamic Value
        {
            get
            {
                if (bottom == Row && right == Column) return Worksheet.Cell(Row, Column).Value;
                var values = Array.CreateInstance(typeof(object), new[] { bottom - Row + 1, right - Column + 1 }, new[] { 1, 1 });
                foreach (var (row, column) in Each()) values.SetValue(Worksheet.Cell(row, column).Value, row - Row + 1, column - Column + 1);
                return values;
            }
            set { foreach (var (row, column) in Each()) Worksheet.Cell(row, column).Value = value; }
        }

        // Excel's late binding is case-insensitive, so the add-in also reads "value".
        public dynamic value { get => Value; set => Value = value; }

        public Interior Interior => new Interior(this);

        /// <summary>
        /// Comment is plain text here, whereas Excel's Range.Comment is a Comment object whose Text
        /// method returns the text.
        /// </summary>
        public string Comment => Worksheet.Cell(Row, Column).Comment;

        public void AddComment(string Text) { foreach (var (row, column) in Each()) Worksheet.Cell(row, column).Comment = Text; }

        public void ClearComments() { foreach (var (row, column) in Each()) Worksheet.Cell(row, column).Comment = null; }

        internal IEnumerable<(int, int)> Each()
        {
            for (var row = Row; row <= bottom; row++)
                for (var column = Column; column <= right; column++)
                    yield return (row, column);
        }

        private string CellAddress()
        {
            var letters = "";
            for (var n = Column; n > 0; n = (n - 1) / 26) letters = (char)('A' + (n - 1) % 26) + letters;
            return "$" + letters + "$" + Row;
        }
    }

    public class Interior
    {
        private readonly Range range;

        internal Interior(Range range) { this.range = range; }

        /// <summary>
        /// Color is a System.Drawing.Color here, whereas Excel's Interior.Color is a number. The
        /// getter reads only the top-left cell of the range.
        /// </summary>
        public System.Drawing.Color Color
        {
            get => range.Worksheet.Cell(range.Row, range.Column).Color;
            set { foreach (var (row, column) in range.Each()) range.Worksheet.Cell(row, column).Color = value; }
        }
    }
}
