/*
 * Backs the settings of a task that creates sheets from spreadsheet rows. The constructor restores
 * the stored file path and title block. CreateWorkSheetImportSelectionViewModel opens the workbook
 * through IO, keeps it and its worksheets in public properties, and offers one selectable option
 * per worksheet. CreateDataFromUserSelection turns the chosen options into TabularWorkbookData,
 * and CreateSheetViewModelsFromTabularData builds a preview entry per selected row.
 * GetCommandSettings saves the path, title block and column mappings; the mappings come from
 * CreateFromUserInputs, which reads workbookViewModel, WorkSheet and createSheetsViewModel, so
 * those must be assigned from outside before settings are saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.ImportSheetsViewModels.IO;
using EvraVio.CYROREX.Model.Utilities;
using EvraVio.CYROREX.UI.ViewModel.ImportSheetsViewModels;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using static System.String;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Sheets
{
    public class TaskSheetImportSettingsViewModel : BaseCommandSettingViewModel
    {
        public CYROREXTaskViewModel AssociatedCYROREXTaskViewModel;
        /// <summary>
        /// Only checked for null in CreateFromUserInputs; while it is null, saved settings carry no
        /// CreationData.
        /// </summary>
        public TabularWorkbookViewModel workbookViewModel;

        public string FilePathForImport { get; set; }
        public ElementViewModel TitleBlockType { get; set; }
        /// <summary>
        /// True only when a non-blank path was restored, so parsing is enabled only when there is a
        /// file to read.
        /// </summary>
        public bool EnableParse { get; set; }

        public WorksheetImportSelectionViewModel WorkSheet { get; set; }
        
        /// <summary>
        /// Supplies LoadedWorkbook to CreateFromUserInputs and must be set before saving once a
        /// worksheet is selected.
        /// </summary>
        public CreateSheetsFromExcelToolViewModel createSheetsViewModel { get; set; }
        public XSSFWorkbook workbook { get; set; }

        public IList<XSSFSheet> worksheets { get; set; }

        public TaskSheetImportSettingsViewModel(SheetImportSettings importSettings, CYROREXTaskViewModel cyrorexTaskViewModel)
        {
            AssociatedCYROREXTaskViewModel = cyrorexTaskViewModel;

            // The type pattern skips a null path, leaving FilePathForImport null and EnableParse
            // false.
            if (importSettings.FilePath is string path)
            {
                FilePathForImport = path;

                if (!IsNullOrWhiteSpace(path))
                {
                    EnableParse = true;
                }

            }

            // Same fallback as for sheet creation: a missing stored title block is replaced by the
            // first available one, or null when there is none.
            TitleBlockType = RevitStateViewModel.Instance.TitleBlocks.FirstOrDefault(x => x.UniqueId.Equals(importSettings.TitleBlockTypeUniqueId));

            if (TitleBlockType == null)
            {
                TitleBlockType = RevitStateViewModel.Instance.TitleBlocks.FirstOrDefault();
                return;
            }
        }

        public WorksheetImportSelectionViewModel CreateWorkSheetImportSelectionViewModel()
        {
            // Reads the file at FilePathForImport on every call and replaces the stored workbook
            // and worksheet list.
            workbook = IO.GetWorkbookFromFile(FilePathForImport);
            worksheets = IO.GetWorksheetsFromWorkbook(workbook);

            IList<TabularSheetImportViewModel> worksheetOptions = new List<TabularSheetImportViewModel>();

            foreach (var worksheet in worksheets)
            {
                // Each option carries the worksheet's position in the workbook, which
                // CreateDataFromUserSelection later uses to match options back to worksheets, plus
                // its name and NPOI's count of rows physically present in the file.
                worksheetOptions.Add(new TabularSheetImportViewModel(workbook.GetSheetIndex(worksheet),
                    worksheet.SheetName, worksheet.PhysicalNumberOfRows));
            }

            return new WorksheetImportSelectionViewModel(worksheetOptions);
        }

        public List<ElementViewModel> CreateSheetViewModelsFromTabularData(TabularSheetViewModel selectedSheet, IList<TabularRowViewModel> selectedRows)
        {
            var sheetViewModels = new List<ElementViewModel>();

            // Rows lacking a sheet name or sheet number column get a placeholder entry, and rows
            // where either value is empty are skipped. Every other row gets an entry holding its
            // index in selectedSheet.Rows as text and a label of number and name; for example,
            // index 4 with number A101 and name Plan gives "4" and "A101 - Plan".
            foreach (var row in selectedRows)
            {
                var cellSheetName =
                    row.Cells.FirstOrDefault(c => c.ParentColumn.Parameter.ParameterName.Equals(LanguageConverter.SheetNameParameterString()));

                var cellSheetNumber =
                    row.Cells.FirstOrDefault(c => c.ParentColumn.Parameter.ParameterName.Equals(LanguageConverter.SheetNumberParameterString()));

                if (cellSheetName != null && cellSheetNumber != null)
                {
                    if (IsNullOrEmpty(cellSheetName.Value.ToString()) || IsNullOrEmpty(cellSheetNumber.Value.ToString()))
                    {
                        continue;
                    }

                    // Find the index of the row
                    int rowIndex = selectedSheet.Rows.IndexOf(row);

                    // A row that is not part of selectedSheet is logged and skipped, since its
                    // index would not point at any row of that sheet.
                    if (rowIndex == -1)
                    {
                        DebugLogger.Log("row is not in selectedSheet.Rows");
                        continue;
                    }

                    Console.Write($"Index row {rowIndex}");

                    sheetViewModels.Add(new ElementViewModel(RevitStateViewModel.Instance.CurrentProjectName,
                        -1, $"{rowIndex}", $"{cellSheetNumber.Value} - {cellSheetName.Value}"));
                }
                else
                {
                    sheetViewModels.Add(new ElementViewModel(RevitStateViewModel.Instance.CurrentProjectName,
                        -1, "", $"NO NAME FOUND"));
                }
            }

            return sheetViewModels;
        }

        public TabularWorkbookData CreateDataFromUserSelection(
            WorksheetImportSelectionViewModel importViewModel,
            IList<XSSFSheet> worksheets,
            XSSFWorkbook workbook)
        {
            // Filter selected worksheet indices from the view model
            var selectedWorksheets = importViewModel.SheetImportOptions
                .Where(w => w.IsSelected)
                .ToList();

            // Starting cells are collected in the order of the selected options and passed to
            // CreateTabularWorkbookData alongside the matched sheets.
            var selectedStartingCellReferences = selectedWorksheets
                .Select(w => w.StartingCell)
                .ToList();

            // Worksheets are matched to options by their index in the workbook, so sheets whose
            // option is not selected are left out, and an empty selection gives an empty sheet
            // list.
            var selectedWorksheetIndices = selectedWorksheets
                .Select(w => w.WorkbookIndex);

            // Filter the worksheets based on the selected indices
            var selectedSheets = worksheets
                .Where(ws => selectedWorksheetIndices.Contains(workbook.GetSheetIndex(ws)))
                .ToList();

            DebugLogger.Log($"IList<XSSFSheet> selectedSheets {selectedSheets.Count()}");
            // Only the file name, not the full path, is handed over as the workbook's name.
            return TabularWorkbookData.CreateTabularWorkbookData(
                Path.GetFileName(FilePathForImport), selectedSheets, selectedStartingCellReferences);
        }

        protected override ISDWTaskSettings GetCommandSettings()
        {
            // CreationData is rebuilt from the current UI state each time settings are requested.
            return new SheetImportSettings
            {
                // Used to store the file path for future imports
                FilePath = FilePathForImport,
                CreationData = CreateFromUserInputs(workbookViewModel),
                TitleBlockTypeUniqueId = TitleBlockType == null ? null : TitleBlockType.UniqueId,
            };
        }

        public SheetImportData CreateFromUserInputs(TabularWorkbookViewModel wbViewModel)
        {
            if (wbViewModel != null)
            {
                // Instantiate a form to get the settings of the column:parameter settings from User
                var data = new SheetImportData();

                // Without a selected sheet the mappings stay empty, but an empty data object is
                // still returned rather than null.
                if (WorkSheet.SelectedSheet == null)
                {
                    return data;
                }

                // Matches the loaded worksheet by the name of the first selected sheet; any
                // further selected sheets are not included.
                var tabularSheetData = createSheetsViewModel.LoadedWorkbook.Worksheets
                    .FirstOrDefault(x => x.WorksheetName
                        .Equals(WorkSheet.SelectedSheet.FirstOrDefault()
                            .WorksheetName));

                // Any failure below, including no loaded worksheet with that name, is logged, and
                // the partly filled data is returned instead of the exception propagating.
                try
                {
                    DebugLogger.Log($"tabularSheetData.Rows {tabularSheetData.GetSheetData().Rows.Count}");
                    data.WorkbookData.Add(tabularSheetData.GetSheetData());
                    foreach (TabularColumnViewModel tabularColumn in tabularSheetData.Columns)
                    {
                        // "<None>" marks a column left unmapped; every other column maps its
                        // ColumnId to the chosen parameter's id.
                        if (tabularColumn.Parameter.ParameterName != "<None>")
                        {
                            data.AddColumnParameterKeyValuePair(
                                tabularColumn.ColumnId,
                                tabularColumn.Parameter.ParameterId);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    DebugLogger.Log("catch CreateFromUserInputs " + e.StackTrace);
                }

                return data;
            }

            // A null workbook view model yields null, which GetCommandSettings stores as the
            // CreationData.
            DebugLogger.Log("TabularWorkbookViewModel is null");
            return null;
        }




    }
}
