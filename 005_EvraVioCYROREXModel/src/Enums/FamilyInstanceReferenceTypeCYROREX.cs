/*
 * Named reference positions on a family instance, in triples of two sides and their center:
 * Left/CenterLeftRight/Right (0–2), Front/CenterFrontBack/Back (3–5) and
 * Bottom/CenterElevation/Top (6–8), then Exterior at 9.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FamilyInstanceReferenceTypeCYROREX
    {
        [Description("Left")]
        Left = 0,
        [Description("Center Left Right")]
        CenterLeftRight,
        [Description("Right")]
        Right,
        [Description("Front")]
        Front,
        [Description("Center Front Back")]
        CenterFrontBack,
        [Description("Back")]
        Back,
        [Description("Bottom")]
        Bottom,
        [Description("Center Elevation")]
        CenterElevation,
        [Description("Top")]
        Top,
        [Description("Exterior")]
        Exterior,
    }
}
