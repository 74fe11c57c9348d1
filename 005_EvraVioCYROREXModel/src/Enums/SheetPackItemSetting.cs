/*
 * Whether element groups share sheets. MultipleItemsPerSheet is explicitly 0 and so the default,
 * and SingleItemPerSheet is 1.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SheetPackItemSetting
    {
        [Description("Multiple Element Groups per Sheet")]
        MultipleItemsPerSheet = 0,
        [Description("One Element Group per Sheet")]
        SingleItemPerSheet,
    }
}
