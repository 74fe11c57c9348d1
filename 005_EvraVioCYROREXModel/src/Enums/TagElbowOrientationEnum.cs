/*
 * Elbow direction for tags: Horizontal is explicitly 0 and the default, and Vertical is 1.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum TagElbowOrientationEnum
    {
        [Description("Horizontal")]
        Horizontal = 0,
        [Description("Vertical")]
        Vertical,
    }
}
