/*
 * Declares an empty view model that only inherits BaseViewModel and adds nothing.
 */
namespace EvraVio.CYROREX.UI.ViewModel.Selection;

public class BaseViewModelSelectionList : BaseViewModel
{
    public BaseViewModelSelectionList()
    {
    }
}
