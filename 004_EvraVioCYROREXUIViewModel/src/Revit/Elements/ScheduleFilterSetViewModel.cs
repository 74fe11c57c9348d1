using System.Collections.ObjectModel;

namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// The filters a schedule already holds.
    /// </summary>
    public class ScheduleFilterSetViewModel
    {
        public ObservableCollection<ScheduleFilterViewModel> ExistingScheduleFilters { get; set; } = new ObservableCollection<ScheduleFilterViewModel>();
    }
}
