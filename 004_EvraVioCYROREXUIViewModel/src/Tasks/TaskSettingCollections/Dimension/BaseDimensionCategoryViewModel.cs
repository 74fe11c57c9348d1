/*
 * Abstract base view model whose IsExpanded flag starts true, so derived categories open expanded.
 */
namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Dimension
{
    public abstract class BaseDimensionCategoryViewModel : BaseViewModel
    {
        public bool IsExpanded { get; set; } = true;

    }
}
