/*
 * Comparison operators for filters, numbered by position from Equals = 0 to EndsWith = 7, so an
 * unset field means Equals. The last four are text tests by their labels: contains, does not
 * contain, starts with and ends with.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FilterEvaluator
    {
        [Description("Equals")]
        Equals,
        [Description("Does not equal")]
        DoesNotEqual,
        [Description("Greater than")]
        GreaterThan,
        [Description("Less than")]
        LessThan,
        [Description("Contains")]
        Contains,
        [Description("Does not contain")]
        DoesNotContain,
        [Description("Starts with")]
        StartsWith,
        [Description("Ends with")]
        EndsWith
    }
}
