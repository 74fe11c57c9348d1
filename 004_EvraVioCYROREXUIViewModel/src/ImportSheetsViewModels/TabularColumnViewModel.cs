using System;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.ImportSheetsViewModels.IO;
using EvraVio.CYROREX.UI.ViewModel.Revit;

namespace EvraVio.CYROREX.UI.ViewModel.ImportSheetsViewModels
{
    /// <summary>
    /// A column of an imported worksheet and the sheet parameter its values go to. Until one is
    /// chosen the parameter is "&lt;None&gt;" and the column is not imported.
    /// </summary>
    public class TabularColumnViewModel : BaseViewModel
    {
        public const string NoParameterName = "<None>";

        public TabularColumnViewModel(TabularColumnData columnData)
        {
            ColumnId = columnData.ColumnId;
            Parameter = new ParameterViewModel(EnumToIntConverter.SheetCategoryEnum, NoParameterName, -1, false, true, false, StorageType.Invalid);
        }

        public Guid ColumnId { get; }

        public ParameterViewModel Parameter { get; set; }
    }
}
