/*
 * Slope display format: Percent (0, the default) or Ratio (1). The label samples 1% and 1:100
 * state the same slope.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums.SmartAnnotation
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SlopeFormat
    {
        [Description("Percent (1%)")]
        Percent,
        [Description("Ratio (1:100)")]
        Ratio
    }
}
