/*
 * Rotation sense: Clockwise is explicitly 0, so an unset field reads as Clockwise, and
 * CounterClockwise is 1.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ElevationDirection
    {
        [Description("Clockwise")]
        Clockwise = 0,

        [Description("Counterclockwise")]
        CounterClockwise,
    }
}
