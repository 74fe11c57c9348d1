using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.Views
{
    /// <summary>
    /// Creation settings of one view type inside ViewCreationSettings. Lengths are in internal
    /// units.
    /// </summary>
    [JsonObject]
    public class ViewCreationSetting
    {
        public ViewType ViewType { get; set; }

        /// <summary>
        /// Whether views of this type are made at all.
        /// </summary>
        public bool MakeView { get; set; }

        public NamingScheme ViewNaming { get; set; }

        /// <summary>
        /// Parameter values written to each created view.
        /// </summary>
        public CYROREXFilterSet ParameterSetter { get; set; } = new CYROREXFilterSet();

        public ViewCreationMode CreationModeSelected { get; set; }

        /// <summary>
        /// Unique id of the view family type; null uses the default type.
        /// </summary>
        public string ViewFamilyTypeId { get; set; }

        /// <summary>
        /// Unique id of the view template; "-1" means none.
        /// </summary>
        public string ViewTemplate { get; set; }

        /// <summary>
        /// One crop offset for all four sides; a negative value means the per-side offsets apply.
        /// </summary>
        public double ViewCropOffset { get; set; } = 1;

        public double ViewCropOffsetNorth { get; set; } = 1;

        public double ViewCropOffsetEast { get; set; } = 1;

        public double ViewCropOffsetSouth { get; set; } = 1;

        public double ViewCropOffsetWest { get; set; } = 1;

        public double ViewRotation { get; set; }

        public bool AvoidDuplicateViews { get; set; } = true;

        /// <summary>
        /// Parent view unique id for dependent views and callouts.
        /// </summary>
        public string ParentViewIdSelected { get; set; } = "";

        public ElevationDirection DirectionSelected { get; set; }

        public RoomElevationHeight RoomElevationHeight { get; set; }

        public ElevationMarkerOption ElevationMarkerOption { get; set; }

        public double ElevationMarkerOffset { get; set; } = 1;

        public bool IsOrientationEnabled { get; set; }

        public ViewOrientationEnum SelectedViewOrientation { get; set; }

        public bool IsSortingOutputEnabled { get; set; }

        public string SelectedSortingParameterName { get; set; }

        public ViewSortingOption SelectedViewSortingOption { get; set; }

        /// <summary>
        /// Schedule used as the template of created schedules, by unique id; the name is the
        /// fallback when the id is not found.
        /// </summary>
        public string RevitScheduleTemplateSelectedUniqueId { get; set; }

        public string RevitScheduleTemplateSelectedName { get; set; }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<RoomScheduleFilter> RoomScheduleFilters { get; set; } = new List<RoomScheduleFilter>();

        public CYROREXAssemblyScheduleSet AssemblyScheduleSet { get; set; }

        [JsonConstructor]
        public ViewCreationSetting()
        {
        }

        public ViewCreationSetting(ViewType viewType)
        {
            ViewType = viewType;
        }

        /// <summary>
        /// Crop offsets clockwise from the top: (north, east, south, west). A non-negative
        /// ViewCropOffset gives the same value on all four sides.
        /// </summary>
        public (double North, double East, double South, double West) GetCropOffsetTupleClockWise()
        {
            if (ViewCropOffset >= 0)
            {
                return (ViewCropOffset, ViewCropOffset, ViewCropOffset, ViewCropOffset);
            }
            return (ViewCropOffsetNorth, ViewCropOffsetEast, ViewCropOffsetSouth, ViewCropOffsetWest);
        }
    }
}
