/*
 * Three strategies for combining dimensions. With no explicit values, Composer is 0 and is the
 * value of any unassigned field.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DimensionGroupingStrategy
    {
        [Description("Compose Dimensions")]
        Composer,
        [Description("Combine Categories")]
        Combine,
        [Description("Layer Dimensions")]
        Layers,
    }
}
