using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums.SmartAnnotation
{
    /// <summary>
    /// How the per-element elevation value is delivered.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ElevationOutputMode
    {
        /// <summary>
        /// The first option needs a shared parameter and a tag family to be present. The second
        /// places spot elevations directly. Shared parameter tags are the default, at 0.
        /// </summary>
        [Description("Shared parameter + tag family")]
        SharedParameterTags,
        [Description("Native spot elevations")]
        NativeSpotElevations
    }
}
