/*
 * Holds the settings of one zone item: view item type, view type, an optional schedule or legend,
 * and a filter set. Choosing Legend or Schedule fills ScheduleOrLegendSelected with the first
 * matching entry from RevitStateViewModel.
 */
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.UI.ViewModel.Filters;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using System.Linq;

namespace EvraVio.CYROREX.UI.ViewModel.SheetSchema.Zones;

public class ZonePackItemViewModelSet
{
    private ZoneViewItemType viewItemTypeSelected;
    public ZoneViewItemType ViewItemTypeSelected
    {
        get => viewItemTypeSelected;
        set
        {
            viewItemTypeSelected = value;
            // Runs on every assignment, even when the value does not change, so picking Legend
            // again replaces a legend the user chose with the first one.
            DefaultValues(value);
        }
    }
    public ViewType ViewTypeSelected { get; set; }
    public ElementViewModel ScheduleOrLegendSelected { get; set; }
    public FilterSetViewModel FilterSet { get; set; }
    /// <summary>
    /// Leaves the current selection as it is for Views or any other type, and sets null when the
    /// matching list is empty.
    /// </summary>
    public void DefaultValues(ZoneViewItemType viewItemTypeSelected)
    {
        if (viewItemTypeSelected == ZoneViewItemType.Legend)
        {
            ScheduleOrLegendSelected = RevitStateViewModel.Instance.Legends.FirstOrDefault();
        }
        else if (viewItemTypeSelected == ZoneViewItemType.Schedule)
        {
            ScheduleOrLegendSelected = RevitStateViewModel.Instance.Schedules.FirstOrDefault();
        }
    }
}
