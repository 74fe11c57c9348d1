namespace EvraVio.CYROREX.UI.ViewModel.ImportSheetsViewModels
{
    /// <summary>
    /// A cell of an imported worksheet with the column it belongs to.
    /// </summary>
    public class TabularCellViewModel
    {
        public TabularCellViewModel(TabularColumnViewModel parentColumn, object value)
        {
            ParentColumn = parentColumn;
            Value = value;
        }

        public TabularColumnViewModel ParentColumn { get; }

        public object Value { get; set; }
    }
}
