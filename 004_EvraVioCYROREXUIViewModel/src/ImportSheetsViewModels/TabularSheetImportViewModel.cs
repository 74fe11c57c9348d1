namespace EvraVio.CYROREX.UI.ViewModel.ImportSheetsViewModels
{
    /// <summary>
    /// A worksheet of the opened workbook as an import option: whether to import it and the cell
    /// its table starts at.
    /// </summary>
    public class TabularSheetImportViewModel : BaseViewModel
    {
        public TabularSheetImportViewModel(int workbookIndex, string worksheetName, int numberOfRows)
        {
            WorkbookIndex = workbookIndex;
            WorksheetName = worksheetName;
            NumberOfRows = numberOfRows;
        }

        /// <summary>
        /// Index of the worksheet in the workbook.
        /// </summary>
        public int WorkbookIndex { get; }

        public string WorksheetName { get; }

        public int NumberOfRows { get; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// Top left cell of the table, e.g. "A1".
        /// </summary>
        public string StartingCell { get; set; } = "A1";
    }
}
