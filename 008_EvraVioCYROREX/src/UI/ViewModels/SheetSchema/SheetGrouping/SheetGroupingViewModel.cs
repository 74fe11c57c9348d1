/*
 * Two view models form a grouping tree. Each SheetGroupViewModel wraps one sheet element and owns
 * a list of ViewGroupViewModel entries, and each of those wraps one selected view.
 */
using System.Collections.ObjectModel;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;

namespace EvraVio.CYROREX.UI.ViewModels.SheetSchema.SheetGrouping
{
    public class SheetGroupViewModel : BaseViewModel
    {
        public ElementViewModel SheetViewModel { get; set; }
        /// <summary>
        /// The collection starts empty so items can be added right away. Being observable, it
        /// updates bound lists on add or remove, but replacing the whole collection raises no
        /// notification.
        /// </summary>
        public ObservableCollection<ViewGroupViewModel> ViewGroupsViewModels { get; set; } = new ObservableCollection<ViewGroupViewModel>();

        public SheetGroupViewModel(ElementViewModel sheetViewModel)
        {
            SheetViewModel = sheetViewModel;
        }
    }

    public class ViewGroupViewModel : BaseViewModel
    {
        public ElementViewModel ViewSelected { get; set; }

        public ViewGroupViewModel(ElementViewModel selectedView)
        {
            ViewSelected = selectedView;
        }
    }
}
