/*
 * Five discipline choices, numbered Hvac = 0 to Electrical = 4, so an unset field selects Hvac.
 * Labels such as "Piping / Hydronic" differ from the member names.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums.SmartAnnotation
{
    /// <summary>
    /// Discipline filter selector.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MEPDiscipline
    {
        [Description("HVAC")]
        Hvac,
        [Description("Piping / Hydronic")]
        PipingHydronic,
        [Description("Plumbing / Drainage")]
        PlumbingDrainage,
        [Description("Fire Protection")]
        FireProtection,
        [Description("Electrical")]
        Electrical
    }
}
