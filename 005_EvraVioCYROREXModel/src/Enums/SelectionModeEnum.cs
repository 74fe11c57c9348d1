/*
 * Three selection modes, labelled By View, By Line and Bundled. ByView is 0 and the default.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SelectionModeEnum
    {
        [Description("By View")]
        ByView,
        [Description("By Line")]
        ByLine,
        [Description("Bundled")]
        Bundled,
    }
}
