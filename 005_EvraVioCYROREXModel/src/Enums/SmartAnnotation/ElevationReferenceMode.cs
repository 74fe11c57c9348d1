using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums.SmartAnnotation
{
    /// <summary>
    /// Which geometric reference the Z coordinate is sampled at on
    /// the element.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ElevationReferenceMode
    {
        /// <summary>
        /// Invert is 0 and is the default. It samples the inside bottom, unlike BottomOutside,
        /// which samples the outside bottom.
        /// </summary>
        [Description("Invert Level (inside bottom)")]
        Invert,
        [Description("Centerline")]
        Centerline,
        [Description("Top (outside)")]
        TopOutside,
        [Description("Bottom (outside)")]
        BottomOutside
    }
}
