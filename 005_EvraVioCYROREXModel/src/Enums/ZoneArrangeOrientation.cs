/*
 * Zone arrangement: Rows is explicitly 0 and the default, and Columns is 1, in the same order as
 * SortStyle.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZoneArrangeOrientation
    {
        [Description("Arrange in Rows")]
        Rows = 0,
        [Description("Arrange in Columns")]
        Columns
    }
}
