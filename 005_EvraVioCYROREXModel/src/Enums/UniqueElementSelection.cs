/*
 * How elements are reduced to unique ones. None is explicitly 0 and the default, then family,
 * type, geometry and mark follow at 1–4.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum UniqueElementSelection
    {
        [Description("None")]
        None = 0,
        [Description("Unique Elements by Families")]
        UniqueElementsByFamily,
        [Description("Unique Elements by Type")]
        UniqueElementsByType,
        /// <summary>
        /// The Geometry and Mark labels end with a space, and any text comparison against them must
        /// include it.
        /// </summary>
        [Description("Unique Elements by Geometry ")]
        UniqueElementsByGeometry,
        [Description("Unique Elements by Mark ")]
        UniqueElementsByMark,
    }
}
