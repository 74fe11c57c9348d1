/*
 * Preferred side for stacking, listed Left, Top, Right, Bottom. The values 0–3 go clockwise around
 * the element, and Left is the default.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums.SmartAnnotation
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum StackSidePreference
    {
        [Description("Left")]
        Left,
        [Description("Top")]
        Top,
        [Description("Right")]
        Right,
        [Description("Bottom")]
        Bottom
    }
}
