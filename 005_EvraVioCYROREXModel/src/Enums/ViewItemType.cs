/*
 * Item kinds for a view list. Only ViewGroup (0) has a label, "Views Selected", and None is 3.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ViewItemType
    {
        [Description("Views Selected")]
        ViewGroup,
        Legend,
        Schedule,
        None
    }
}
