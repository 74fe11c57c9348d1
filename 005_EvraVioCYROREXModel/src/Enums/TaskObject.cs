using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    /// <summary>
    /// Only two members have labels, and the rest fall back to their names. Room is 0 and is the
    /// default.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum TaskObject
    {
        Room = 0,
        Level,
        Legend,
        Element,
        [Description("Element Type")]
        ElementType,
        View,
        Sheet,
        [Description("Scope Box")]
        ScopeBox,
        Parameter,
        Revision,
        Phase,
        Spreadsheet,
        Category,
        Assembly
    }
}
