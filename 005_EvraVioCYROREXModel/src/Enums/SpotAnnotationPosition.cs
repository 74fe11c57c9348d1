/*
 * Five anchor positions for spot annotations: the four corners from BottomLeft = 0 (the default)
 * to TopRight = 3, then Center = 4.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SpotAnnotationPosition
    {
        [Description("Bottom Left")]
        BottomLeft = 0,
        [Description("Bottom Right")]
        BottomRight,
        [Description("Top Left")]
        TopLeft,
        [Description("Top Right")]
        TopRight,
        [Description("Center")]
        Center,
    }
}
