/*
 * Keeps the worksheet import options and derives the selection from their IsSelected flags.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.UI.ViewModel.ImportSheetsViewModels
{
    /// <summary>
    /// The worksheets offered for import and the ones selected.
    /// </summary>
    public class WorksheetImportSelectionViewModel : BaseViewModel
    {
        public WorksheetImportSelectionViewModel(IList<TabularSheetImportViewModel> sheetImportOptions)
        {
            // A null list becomes empty, so SelectedSheet can still enumerate it.
            SheetImportOptions = sheetImportOptions ?? new List<TabularSheetImportViewModel>();
        }

        public IList<TabularSheetImportViewModel> SheetImportOptions { get; }

        /// <summary>
        /// Recomputed as a new list on each read.
        /// </summary>
        public IList<TabularSheetImportViewModel> SelectedSheet => SheetImportOptions.Where(o => o.IsSelected).ToList();
    }
}
