/*
 * Wraps workbook data as view models, turning each worksheet into a TabularSheetViewModel that
 * builds its own columns and rows.
 */
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Model.ImportSheetsViewModels.IO;

namespace EvraVio.CYROREX.UI.ViewModel.ImportSheetsViewModels
{
    /// <summary>
    /// The imported worksheets of a workbook.
    /// </summary>
    public class TabularWorkbookViewModel
    {
        public TabularWorkbookViewModel(TabularWorkbookData workbookData)
        {
            WorkbookName = workbookData.WorkbookName;
            // ToList takes a snapshot, so later changes to workbookData.Worksheets do not show
            // here.
            Worksheets = workbookData.Worksheets.Select(w => new TabularSheetViewModel(w)).ToList();
        }

        public string WorkbookName { get; }

        public IList<TabularSheetViewModel> Worksheets { get; }
    }
}
