/*
 * Turns row data into cells, each linked to the column view model with the same ColumnId, keeping
 * the row's cell order.
 */
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Model.ImportSheetsViewModels.IO;

namespace EvraVio.CYROREX.UI.ViewModel.ImportSheetsViewModels
{
    /// <summary>
    /// A row of an imported worksheet.
    /// </summary>
    public class TabularRowViewModel
    {
        public TabularRowViewModel(TabularRowData rowData, IList<TabularColumnViewModel> columns)
        {
            // A cell whose ColumnId matches no column gets a null ParentColumn.
            Cells = rowData.Cells
                .Select(c => new TabularCellViewModel(columns.FirstOrDefault(col => col.ColumnId == c.ColumnId), c.Value))
                .ToList();
        }

        public IList<TabularCellViewModel> Cells { get; }
    }
}
