/*
 * Ways to tie dimension strings to references. The label prefix (None, All, Plan, Elevation) marks
 * which views an option is labelled for. None is explicitly 0 and the rest follow by position, so
 * PreserveExact is 9.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DimStringTieCondition
    {
        [Description("None: No tie conditions applied")]
        None = 0,
        [Description("All: Tie to the Nearest Grid")]
        ClosestGridEnd,
        [Description("All: Tie to All Grids Intersecting the Dimension")]
        AllGrids,
        [Description("Plan: Tie to the Nearest Joined Wall")]
        TieToNearestWall,
        [Description("Plan: Tie to the Nearest Grid and Joined Wall")]
        TieToNearestWallAndGrid,
        [Description("Elevation: Tie to All Levels Intersecting the Dimension")]
        AllLevels,
        [Description("Elevation: Tie to All Intersecting Grids and Levels")]
        AllGridsAndLevels,
        [Description("Elevation: Tie to Hosted Level")]
        HostedLevel,
        /// <summary>
        /// MostOccurrences (8) and PreserveExact (9) follow the Elevation group but are labelled
        /// All, so the label prefix, not numeric order, shows which views apply.
        /// </summary>
        [Description("All: Tie to the Most Frequent Reference")]
        MostOccurrences,
        [Description("All: Keep Exact References")]
        PreserveExact,
    }
}
