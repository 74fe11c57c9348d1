/*
 * Reads .xlsx workbooks through NPOI into plain tabular objects for sheet import. A workbook is
 * opened from disk and its XSSF sheets are gathered. TabularWorkbookData then parses one
 * start-cell reference per sheet, such as AA1, into one-based row and column numbers, and
 * TabularSheetData copies every row from that cell onward. Each cell value comes from
 * GetCellValue, with formulas evaluated to their result, and is stored against its column's id, so
 * rows and columns stay linked without relying on positions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvraVio.CYROREX.Model.ImportSheetsViewModels.Extensions;
using EvraVio.CYROREX.Model.Utilities;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace EvraVio.CYROREX.Model.ImportSheetsViewModels.IO
{
    public static class IO
    {
        /// <summary>
        /// Keeps only sheets that are XSSFSheet instances, in workbook order; other sheets are
        /// skipped without notice.
        /// </summary>
        public static IList<XSSFSheet> GetWorksheetsFromWorkbook(XSSFWorkbook workbook)
        {
            IList<XSSFSheet> sheets = new List<XSSFSheet>();
            for (var i = 0; i < workbook.NumberOfSheets; i++)
            {
                var sheet = workbook.GetSheetAt(i);

                if (sheet is XSSFSheet xssfSheet)
                {
                    sheets.Add(xssfSheet);
                }
            }

            return sheets;
        }
        
        public static XSSFWorkbook GetWorkbookFromFile(string filepath)
        {
            // FileShare.ReadWrite lets the file be read while another program has it open for
            // writing. The workbook is built from the stream before the using declaration disposes
            // it at method exit.
            using var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            return new XSSFWorkbook(stream);
        }
    }

    public static class NPOIExtensions
    {
        public static object GetCellValue(this XSSFCell cell)
        {
            // The evaluator comes from the cell's own workbook and is used only in the Formula
            // case.
            IFormulaEvaluator fe = cell.Sheet.Workbook.GetCreationHelper().CreateFormulaEvaluator();
            object result;
            switch (cell.CellType)
            {
                case CellType.Unknown:
                    result = cell.GetRawValue();
                    break;
                case CellType.Numeric:
                    result = cell.NumericCellValue;
                    break;
                case CellType.String:
                    result = cell.StringCellValue;
                    break;
                case CellType.Formula:
                    // Formula cells return their evaluated result rather than the formula text,
                    // mapped by the result's type; a blank or unrecognised result becomes an empty
                    // string.
                    CellValue value = fe.Evaluate(cell);
                    switch (value.CellType)
                    {
                        case CellType.Numeric:
                            result = value.NumberValue;
                            break;
                        case CellType.String:
                            result = value.StringValue;
                            break;
                        case CellType.Blank:
                            result = "";
                            break;
                        case CellType.Boolean:
                            result = value.BooleanValue;
                            break;
                        case CellType.Error:
                            result = value.ErrorValue;
                            break;
                        default:
                            result = "";
                            break;
                    }
                    break;
                case CellType.Blank:
                    result = "";
                    break;
                case CellType.Boolean:
                    result = cell.BooleanCellValue;
                    break;
                case CellType.Error:
                    result = cell.ErrorCellValue;
                    break;
                default:
                    result = "";
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// One cell value, tied to its column by ColumnId rather than by position.
    /// </summary>
    public class TabularCellData
    {
        public Guid ColumnId { get; }
        public object Value { get; set; }

        public TabularCellData(Guid columnId, object value)
        {
            ColumnId = columnId;
            Value = value;
        }
    }

    public class TabularColumnData
    {
        /// <summary>
        /// Each column gets a fresh Guid when created, and its data type is taken from the first
        /// cell met at that position.
        /// </summary>
        public Guid ColumnId { get; private set; } = Guid.NewGuid();
        public CellType NPOIDataType { get; set; } = CellType.Unknown;

        public TabularColumnData(CellType npoiDataType)
        {
            NPOIDataType = npoiDataType;
        }
    }

    public class TabularRowData
    {
        public IList<TabularCellData> Cells { get; } = new List<TabularCellData>();
    }

    public class TabularSheetData
    {
        public IList<TabularRowData> Rows { get; } = new List<TabularRowData>();
        public IList<TabularColumnData> Columns { get; } = new List<TabularColumnData>();

        /// <summary>
        /// Takes one-based start row and column numbers and converts them to zero-based indexes
        /// before reading. Rows run from the start row through LastRowNum, and a row that GetRow
        /// does not return as an XSSFRow is skipped, so Rows can hold fewer entries than the span.
        /// Within a row, cells run from the start column up to LastCellNum, which is one past the
        /// last cell index.
        /// </summary>
        public static TabularSheetData CreateTabularSheetData(XSSFSheet sheet, int startRowNumber, int startColumnNumber)
        {
            // perpetuate the xlsx data beginning from the user define start cell range (zero-indexed). 
            startRowNumber--;
            startColumnNumber--;

            TabularSheetData sheetData = new TabularSheetData { WorksheetName = sheet.SheetName };
            for (int i = startRowNumber;
                 // either you're perpetuating the sheet's rows for the first time or subsequent times 😅
                 i <= sheet.LastRowNum; i++)
            {
                TabularRowData rowData = new TabularRowData();
                if (sheet.GetRow(i) is XSSFRow row)
                {
                    // Columns from here on will be used.
                    for (int j = startColumnNumber; j < row.LastCellNum; j++)
                    {
                        var cell = row.GetCell(j) as XSSFCell; // the cell in the iteration - may be null if the column does not exist from "row" number

                        var cellDataType = cell?.CellType ?? CellType.Blank; // for column define
                        // Columns are added the first time a position is reached. Because j rises
                        // by one from the start column, the list grows without gaps, and later
                        // rows never change an existing column's type.
                        if (sheetData.Columns.ElementAtOrDefault(j - startColumnNumber) == null) // Null if the column does not exist yet in the collection.
                        {
                            var columnData = new TabularColumnData(cellDataType);
                            sheetData.Columns.Add(columnData);
                        }

                        object data = ""; // for cell define

                        // "Blank" cells are not marked by NULL from the sheet.GetRow() call up there ^.
                        // Rather, they're marked NULL from this other method called "row.GetCell()".
                        if (cell != null)
                        {
                            data = cell.GetCellValue();
                        }

                        // For example, with startColumnNumber 2 after the decrement, cell index 5
                        // uses Columns[3].
                        var cellData = new TabularCellData(sheetData.Columns[j - startColumnNumber].ColumnId, data);
                        rowData.Cells.Add(cellData);
                    }

                    // add to the collection after adding all cell defines
                    sheetData.Rows.Add(rowData);
                }
                
            }

            return sheetData;
        }

        private TabularSheetData()
        {
        }
        
        public string WorksheetName { get; private set; }  // set by CreateTabularSheetData() method
    }

    public class TabularWorkbookData
    {
        public string FilePath { get; }
        public string WorkbookName { get; }

        public IList<TabularSheetData> Worksheets { get; } = new List<TabularSheetData>();

        /// <summary>
        /// Parses one start cell per sheet, matched by position, so startCells needs at least as
        /// many entries as worksheets. Returns null for the whole workbook as soon as one reference
        /// has letters followed by text that is not all digits.
        /// </summary>
        public static TabularWorkbookData CreateTabularWorkbookData(string filePath,
            IList<XSSFSheet> worksheets, IList<string> startCells)
        {
            var workbookData = new TabularWorkbookData(Path.GetFileName(filePath), filePath);
            int index = 0;
            foreach (XSSFSheet sheet in worksheets)
            {
                string startCell = startCells[index];
                
                int length = startCell.Length; // AA1 is 3
                int startRow = 0; // row number to start reading from
                int startColumn = 0; // column number to start reading from

                // Letters build the column as base-26 digits, and the first non-letter starts the
                // row number. For AA1, the first A gives 1, the second gives 1*26+1=27, and the
                // remaining 1 gives row 1.
                for (int i = 0; i < length; i++)
                {
                    char a = startCell[i];
                    if (char.IsLetter(a))
                    {
                        startColumn = startColumn * 26 + a.LetterToNumber();
                        continue;
                    }

                    string num = startCell.Substring(i);
                    if (!num.IsNumeric())
                    {
                        return null;
                    }

                    startRow = int.Parse(num);
                        
                    break; // exit early
                }
                
                // this sheet will contain all its data.
                var xd = TabularSheetData.CreateTabularSheetData(sheet, startRow, startColumn);
                workbookData.Worksheets.Add(xd);
                
                index++;
            }

            EvraVio.CYROREX.Model.Utilities.DebugLogger.Log($"workbook count {workbookData.Worksheets.Count}");
            return workbookData;
        }

        private TabularWorkbookData(string workbookName, string filePath)
        {
            WorkbookName = workbookName;
            FilePath = filePath;
        }
    }
}
