/*
 * Holds the layout settings of one zone panel: its index, a collection of pack item sets, viewport
 * type, sorting, orientation and spacing. The constructor copies the panel index and passes the
 * total zone count to the collection, which uses it to choose a Zone or Detail view for its first
 * entry. It also picks the first viewport type from RevitStateViewModel.
 */
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace EvraVio.CYROREX.UI.ViewModel.SheetSchema.Zones
{
    public class ZoneViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only by the constructor from the panel's Index, so it keeps the panel's position
        /// even if the panel changes later.
        /// </summary>
        public int IndexZonePanel { get; private set; }
        public ZonePackItemViewModelCollection ZonePackItemVMCollection { get; set; }
        public ElementViewModel ViewportTypeSelected { get; set; }
        public ViewSortingOption ViewSortingOptionsSelected { get; set; }
        public ZoneArrangeOrientation ArrangeOrientation { get; set; }
        public double HorizontalSpacing { get; set; }
        public double VerticalSpacing { get; set; }
        [Obsolete]
        public ObservableCollection<string> NumberOfZonesIndexes { get; set; } = new ObservableCollection<string>();
        public ZoneViewModel(ZonePanel zonePanel, int totalZoneCount = 1)
        {
            // zonePanel is read at once, so a null panel throws here.
            IndexZonePanel = zonePanel.Index;
            ZonePackItemVMCollection = new ZonePackItemViewModelCollection(totalZoneCount);
            // Null when RevitStateViewModel has no viewport types.
            ViewportTypeSelected = RevitStateViewModel.Instance.ViewportTypes.FirstOrDefault();
        }
        private void CreateZonePackItemViewModelSets()
        {

        }
    }
}
