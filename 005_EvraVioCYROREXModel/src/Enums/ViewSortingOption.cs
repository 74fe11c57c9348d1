/*
 * Name sort direction for views: NameAscending is explicitly 0 and the default, and NameDescending
 * is 1.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ViewSortingOption
    {
        [Description("By Name - Ascending")]
        NameAscending = 0,
        [Description("By Name - Descending")]
        NameDescending,
    }
}
