/*
 * Viewing side: Exterior is explicitly 0 and the default, and Interior is 1.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ViewOrientationEnum
    {
        [Description("Exterior")]
        Exterior = 0,
        [Description("Interior")]
        Interior,
    }
}
