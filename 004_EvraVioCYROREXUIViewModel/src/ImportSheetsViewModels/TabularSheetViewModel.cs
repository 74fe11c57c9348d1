using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Model.ImportSheetsViewModels.IO;

namespace EvraVio.CYROREX.UI.ViewModel.ImportSheetsViewModels
{
    /// <summary>
    /// An imported worksheet: its columns and rows.
    /// </summary>
    public class TabularSheetViewModel
    {
        private readonly TabularSheetData _sheetData;

        public TabularSheetViewModel(TabularSheetData sheetData)
        {
            _sheetData = sheetData;
            WorksheetName = sheetData.WorksheetName;
            Columns = sheetData.Columns.Select(c => new TabularColumnViewModel(c)).ToList();
            Rows = sheetData.Rows.Select(r => new TabularRowViewModel(r, Columns)).ToList();
        }

        public string WorksheetName { get; }

        public IList<TabularColumnViewModel> Columns { get; }

        public IList<TabularRowViewModel> Rows { get; }

        /// <summary>
        /// The worksheet data the view model was built from.
        /// </summary>
        public TabularSheetData GetSheetData()
        {
            return _sheetData;
        }
    }
}
