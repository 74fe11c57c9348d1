namespace EvraVio.CYROREX.UI.ViewModel.Filters
{
    /// <summary>
    /// An entry of a filter set: a single filter or a nested filter set, on a category.
    /// </summary>
    public abstract class FilterItemViewModel : BaseViewModel
    {
        public int Category { get; set; }
    }
}
