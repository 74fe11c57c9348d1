/*
 * Whether one elevation marker or several are used. SingleElevationMarker is explicitly 0 and so
 * the default, and MultipleElevationMarker is 1.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ElevationMarkerOption
    {
        [Description("Single Elevation Marker")]
        SingleElevationMarker = 0,

        [Description("Multiple Elevation Markers")]
        MultipleElevationMarker,
    }
}
