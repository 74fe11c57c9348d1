using EvraVio.CYROREX.Model.ImportSheetsViewModels.IO;

namespace EvraVio.CYROREX.UI.ViewModel.ImportSheetsViewModels
{
    /// <summary>
    /// The workbook loaded for creating sheets from its rows.
    /// </summary>
    public class CreateSheetsFromExcelToolViewModel
    {
        public CreateSheetsFromExcelToolViewModel(TabularWorkbookData workbookData)
        {
            LoadedWorkbook = new TabularWorkbookViewModel(workbookData);
        }

        public TabularWorkbookViewModel LoadedWorkbook { get; }
    }
}
