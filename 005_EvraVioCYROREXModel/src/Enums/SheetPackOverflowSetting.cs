/*
 * Choice for views that do not fit a sheet. CreateANewSheet is explicitly 0 and the default, and
 * LeaveViewsOnSheet is 1.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SheetPackOverflowSetting
    {
        [Description("Create a New Sheet")]
        CreateANewSheet = 0,
        [Description("Leave Views on the Sheet")]
        LeaveViewsOnSheet,
    }
}
