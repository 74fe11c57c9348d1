/*
 * Four datum choices with no explicit values, so ProjectBasePoint (0) is the default. Level is
 * labelled "Selected Level", and SeaLevel (3) is tied by its label to the internal origin.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums.SmartAnnotation
{
    /// <summary>
    /// Datum source for elevation readouts.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ElevationDatumMode
    {
        [Description("Project Base Point")]
        ProjectBasePoint,
        [Description("Survey Point")]
        SurveyPoint,
        [Description("Selected Level")]
        Level,
        [Description("Sea Level (internal origin)")]
        SeaLevel
    }
}
