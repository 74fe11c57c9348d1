/*
 * When an element counts as underground: None (0, labelled "Never") is the default, then
 * BelowReferenceLevel (1) and ParameterFlag (2).
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums.SmartAnnotation
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum UndergroundRule
    {
        [Description("Never")]
        None,
        [Description("Below reference level")]
        BelowReferenceLevel,
        [Description("Project parameter flag")]
        ParameterFlag
    }
}
