/*
 * Parameter value kinds, numbered by position from Integer = 0 to Bool = 4.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum StorageType
    {
        [Description("Integer")]
        Integer,
        [Description("Double")]
        Double,
        [Description("String")]
        String,
        [Description("Element ID")]
        ElementId,
        [Description("Bool")]
        Bool,
        /// <summary>
        /// Invalid (5) is the only member with no Description label.
        /// </summary>
        Invalid
    }
}
