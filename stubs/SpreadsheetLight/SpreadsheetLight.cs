// Stand-in for SpreadsheetLight (not served here): the members the program's Excel reports call,
// handing on to DocumentFormat.OpenXml so that SaveAs writes a real .xlsx workbook with the
// sheets, values, fills, borders and alignment that were set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Color = System.Drawing.Color;

namespace SpreadsheetLight
{
    public class SLFill
    {
        internal PatternValues? Pattern { get; private set; }
        internal Color Foreground { get; private set; }
        internal Color Background { get; private set; }

        public void SetPattern(PatternValues patternType, Color foregroundColor, Color backgroundColor)
        {
            Pattern = patternType;
            Foreground = foregroundColor;
            Background = backgroundColor;
        }
    }

    public class SLBorderProperties
    {
        public BorderStyleValues? BorderStyle { get; set; }
    }

    public class SLBorder
    {
        public SLBorderProperties LeftBorder { get; } = new SLBorderProperties();
        public SLBorderProperties RightBorder { get; } = new SLBorderProperties();
        public SLBorderProperties TopBorder { get; } = new SLBorderProperties();
        public SLBorderProperties BottomBorder { get; } = new SLBorderProperties();
    }

    public class SLAlignment
    {
        public VerticalAlignmentValues? Vertical { get; set; }
    }

    /// <summary>A cell style; only the parts that were set count when it is applied to a cell.</summary>
    public class SLStyle
    {
        public SLFill Fill { get; } = new SLFill();
        public SLBorder Border { get; } = new SLBorder();
        public SLAlignment Alignment { get; } = new SLAlignment();

        /// <summary>This style with the parts that the other one sets taken from it.</summary>
        internal SLStyle Merge(SLStyle other)
        {
            var merged = new SLStyle();
            var fill = other.Fill.Pattern.HasValue ? other.Fill : Fill;
            if (fill.Pattern.HasValue) merged.Fill.SetPattern(fill.Pattern.Value, fill.Foreground, fill.Background);
            merged.Border.LeftBorder.BorderStyle = other.Border.LeftBorder.BorderStyle ?? Border.LeftBorder.BorderStyle;
            merged.Border.RightBorder.BorderStyle = other.Border.RightBorder.BorderStyle ?? Border.RightBorder.BorderStyle;
            merged.Border.TopBorder.BorderStyle = other.Border.TopBorder.BorderStyle ?? Border.TopBorder.BorderStyle;
            merged.Border.BottomBorder.BorderStyle = other.Border.BottomBorder.BorderStyle ?? Border.BottomBorder.BorderStyle;
            merged.Alignment.Vertical = other.Alignment.Vertical ?? Alignment.Vertical;
            return merged;
        }

        internal string FillKey => Fill.Pattern.HasValue ? $"{Fill.Pattern}|{Fill.Foreground.ToArgb()}|{Fill.Background.ToArgb()}" : null;

        internal string BorderKey => $"{Border.LeftBorder.BorderStyle}|{Border.RightBorder.BorderStyle}|{Border.TopBorder.BorderStyle}|{Border.BottomBorder.BorderStyle}";

        internal string Key => $"{FillKey}#{BorderKey}#{Alignment.Vertical}";
    }

    public class SLWorksheetStatistics
    {
        internal SLWorksheetStatistics(int endRowIndex) { EndRowIndex = endRowIndex; }

        /// <summary>The highest row index of any cell, styled empty cells included; -1 for an empty sheet.</summary>
        public int EndRowIndex { get; }
    }

    public class SLDocument : IDisposable
    {
        private class Cell
        {
            public object Value;
            public SLStyle Style;
        }

        private class Sheet
        {
            public string Name;
            public readonly SortedDictionary<(int Row, int Column), Cell> Cells = new SortedDictionary<(int, int), Cell>();
            public readonly SortedDictionary<int, double> Widths = new SortedDictionary<int, double>();
            public readonly SortedDictionary<int, double> Heights = new SortedDictionary<int, double>();
        }

        private readonly List<Sheet> _sheets = new List<Sheet>();
        private Sheet _current;

        /// <summary>A new workbook has one sheet, "Sheet1", which is selected.</summary>
        public SLDocument()
        {
            _current = new Sheet { Name = "Sheet1" };
            _sheets.Add(_current);
        }

        public SLStyle CreateStyle() => new SLStyle();

        private Sheet Find(string name) => _sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        private bool SetValue(int row, int column, object value)
        {
            if (row < 1 || column < 1) return false;
            if (!_current.Cells.TryGetValue((row, column), out var cell))
            {
                if (value == null) return true;
                _current.Cells[(row, column)] = cell = new Cell();
            }
            cell.Value = value;
            return true;
        }

        /// <summary>An empty or null text leaves a missing cell out and empties an existing one.</summary>
        public bool SetCellValue(int rowIndex, int columnIndex, string data) =>
            SetValue(rowIndex, columnIndex, string.IsNullOrEmpty(data) ? null : data);

        public bool SetCellValue(int rowIndex, int columnIndex, long data) => SetValue(rowIndex, columnIndex, (double)data);

        public bool SetCellValue(int rowIndex, int columnIndex, double data) => SetValue(rowIndex, columnIndex, data);

        /// <summary>Merges the style into the cell's own, making the cell when it is missing; a row or column below 1 is refused.</summary>
        public bool SetCellStyle(int rowIndex, int columnIndex, SLStyle style)
        {
            if (rowIndex < 1 || columnIndex < 1) return false;
            if (!_current.Cells.TryGetValue((rowIndex, columnIndex), out var cell))
                _current.Cells[(rowIndex, columnIndex)] = cell = new Cell();
            cell.Style = (cell.Style ?? new SLStyle()).Merge(style);
            return true;
        }

        private static string Text(object value) =>
            value is double number ? number.ToString(CultureInfo.CurrentCulture) : value as string ?? string.Empty;

        /// <summary>Widens each column to its longest line of text, in characters, up to 255.</summary>
        public void AutoFitColumn(int startColumnIndex, int endColumnIndex)
        {
            if (startColumnIndex > endColumnIndex) (startColumnIndex, endColumnIndex) = (endColumnIndex, startColumnIndex);
            for (var column = startColumnIndex; column <= endColumnIndex; column++)
            {
                var longest = _current.Cells.Where(c => c.Key.Column == column)
                    .SelectMany(c => Text(c.Value.Value).Split('\r', '\n')).Select(l => l.Length).DefaultIfEmpty(0).Max();
                // The width is a character count plus two, not a measured width as in
                // SpreadsheetLight, which measures the rendered text with the cell's font; a
                // column whose longest line has 10 characters gets width 12.
                if (longest > 0) _current.Widths[column] = Math.Min(255, longest + 2);
            }
        }

        /// <summary>Makes each row tall enough for the most lines in one of its cells, up to 409.2 points.</summary>
        public void AutoFitRow(int startRowIndex, int endRowIndex)
        {
            if (startRowIndex > endRowIndex) (startRowIndex, endRowIndex) = (endRowIndex, startRowIndex);
            for (var row = startRowIndex; row <= endRowIndex; row++)
            {
                var lines = _current.Cells.Where(c => c.Key.Row == row)
                    .Select(c => Text(c.Value.Value).Split('\r', '\n').Length).DefaultIfEmpty(1).Max();
                // The height is a fixed 15 points per line, where SpreadsheetLight measures the
                // text with the cell's font; a cell with three lines gives a 45-point row, and a
                // single-line row keeps its default height.
                if (lines > 1) _current.Heights[row] = Math.Min(409.2, 15 * lines);
            }
        }

        public SLWorksheetStatistics GetWorksheetStatistics() =>
            new SLWorksheetStatistics(_current.Cells.Count == 0 ? -1 : _current.Cells.Keys.Max(k => k.Row));

        /// <summary>Adds a sheet and selects it; a duplicate or empty name is refused.</summary>
        public bool AddWorksheet(string worksheetName)
        {
            if (string.IsNullOrWhiteSpace(worksheetName) || worksheetName.Length > 31 || Find(worksheetName) != null) return false;
            _current = new Sheet { Name = worksheetName };
            _sheets.Add(_current);
            return true;
        }

        public bool SelectWorksheet(string worksheetName)
        {
            var sheet = Find(worksheetName);
            if (sheet == null) return false;
            _current = sheet;
            return true;
        }

        /// <summary>The selected sheet can't be deleted.</summary>
        public bool DeleteWorksheet(string worksheetName)
        {
            var sheet = Find(worksheetName);
            if (sheet == null || sheet == _current) return false;
            _sheets.Remove(sheet);
            return true;
        }

        /// <summary>Writes the workbook to the file, replacing it; the selected sheet is the active tab.</summary>
        public void SaveAs(string filePath)
        {
            var styles = _sheets.SelectMany(s => s.Cells.Values).Where(c => c.Style != null)
                .Select(c => c.Style).GroupBy(s => s.Key).Select(g => g.First()).ToList();
            var fills = styles.Where(s => s.FillKey != null).GroupBy(s => s.FillKey).Select(g => g.First()).ToList();
            var borders = styles.GroupBy(s => s.BorderKey).Select(g => g.First()).ToList();

            using (var stream = new MemoryStream())
            {
                using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
                {
                    var workbookPart = document.AddWorkbookPart();
                    var stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
                    stylesPart.Stylesheet = new Stylesheet(
                        new Fonts(new Font(new FontSize { Val = 11 }, new FontName { Val = "Calibri" })),
                        new Fills(new[] { new Fill(new PatternFill { PatternType = PatternValues.None }), new Fill(new PatternFill { PatternType = PatternValues.Gray125 }) }
                            .Concat(fills.Select(s => new Fill(new PatternFill(
                                new ForegroundColor { Rgb = s.Fill.Foreground.ToArgb().ToString("X8") },
                                new BackgroundColor { Rgb = s.Fill.Background.ToArgb().ToString("X8") }) { PatternType = s.Fill.Pattern.Value })))),
                        new Borders(new[] { new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder()) }
                            .Concat(borders.Select(s => new Border(
                                new LeftBorder { Style = s.Border.LeftBorder.BorderStyle },
                                new RightBorder { Style = s.Border.RightBorder.BorderStyle },
                                new TopBorder { Style = s.Border.TopBorder.BorderStyle },
                                new BottomBorder { Style = s.Border.BottomBorder.BorderStyle },
                                new DiagonalBorder())))),
                        new CellFormats(new[] { new CellFormat() }.Concat(styles.Select(s =>
                        {
                            var format = new CellFormat
                            {
                                FontId = 0,
                                FillId = s.FillKey == null ? 0 : (uint)(2 + fills.FindIndex(f => f.FillKey == s.FillKey)),
                                BorderId = (uint)(1 + borders.FindIndex(b => b.BorderKey == s.BorderKey)),
                                ApplyFill = s.FillKey != null,
                                ApplyBorder = true
                            };
                            if (s.Alignment.Vertical.HasValue)
                            {
                                format.Alignment = new Alignment { Vertical = s.Alignment.Vertical };
                                format.ApplyAlignment = true;
                            }
                            return format;
                        }))));

                    workbookPart.Workbook = new Workbook(
                        new BookViews(new WorkbookView { ActiveTab = (uint)_sheets.IndexOf(_current) }),
                        new Sheets());
                    uint sheetId = 1;
                    foreach (var sheet in _sheets)
                    {
                        var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                        var worksheet = new Worksheet();
                        if (sheet.Widths.Count > 0)
                            worksheet.Append(new Columns(sheet.Widths.Select(w => new Column
                                { Min = (uint)w.Key, Max = (uint)w.Key, Width = w.Value, BestFit = true, CustomWidth = true })));
                        var sheetData = new SheetData();
                        foreach (var rowCells in sheet.Cells.GroupBy(c => c.Key.Row))
                        {
                            var row = new Row { RowIndex = (uint)rowCells.Key };
                            if (sheet.Heights.TryGetValue(rowCells.Key, out var height))
                            {
                                row.Height = height;
                                row.CustomHeight = true;
                            }
                            foreach (var pair in rowCells)
                            {
                                var cell = new DocumentFormat.OpenXml.Spreadsheet.Cell { CellReference = Reference(pair.Key.Row, pair.Key.Column) };
                                if (pair.Value.Style != null) cell.StyleIndex = (uint)(1 + styles.FindIndex(s => s.Key == pair.Value.Style.Key));
                                if (pair.Value.Value is double number)
                                {
                                    cell.DataType = CellValues.Number;
                                    cell.CellValue = new CellValue(number);
                                }
                                else if (pair.Value.Value is string text)
                                {
                                    cell.DataType = CellValues.InlineString;
                                    cell.InlineString = new InlineString(new Text(text) { Space = SpaceProcessingModeValues.Preserve });
                                }
                                row.Append(cell);
                            }
                            sheetData.Append(row);
                        }
                        worksheet.Append(sheetData);
                        worksheetPart.Worksheet = worksheet;
                        workbookPart.Workbook.Sheets.Append(new DocumentFormat.OpenXml.Spreadsheet.Sheet
                            { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = sheetId++, Name = sheet.Name });
                    }
                }
                File.WriteAllBytes(filePath, stream.ToArray());
            }
        }

        private static string Reference(int row, int column)
        {
            var letters = string.Empty;
            for (; column > 0; column = (column - 1) / 26)
                letters = (char)('A' + (column - 1) % 26) + letters;
            return letters + row.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The body is empty here because the stub keeps everything in managed lists, whereas
        /// SpreadsheetLight's SLDocument releases the stream and package that it holds open.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
