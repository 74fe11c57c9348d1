/*
 * Item kinds for zones, with a converter attribute but no labels. Views is 0, None is 3 and
 * WorldSheetSchedule is 5.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZoneViewItemType
    {
        Views,
        Legend,
        Schedule,
        None,
        SheetIndex,
        WorldSheetSchedule
    }
}
