/*
 * Grouping choices for dimensions, numbered by position from IndividualDimension = 0 to
 * HostMarkOnly = 8.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DimensionGroupOption
    {
        [Description("Individual Dimensions")]
        IndividualDimension,
        [Description("Group by Proximity/Distance")]
        GroupByProximity,
        [Description("Group by Reference Direction")]
        GroupByDirection,
        [Description("Group by Proximity & Direction")]
        GroupByProximityAndDirection,
        /// <summary>
        /// None is 4 and Default is 7, not 0, so a field left at zero is IndividualDimension rather
        /// than None or Default.
        /// </summary>
        [Description("None")]
        None,
        [Description("Individual Dimensions With Grouped References")]
        IndividualDimensionsWithGroupedReferences,
        [Description("Separate Groups")]
        SeparateGroups,
        [Description("Category Default")]
        Default,
        [Description("Host Mark Only")]
        HostMarkOnly,
    }
}
