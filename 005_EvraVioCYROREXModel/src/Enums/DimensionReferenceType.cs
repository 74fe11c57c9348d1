/*
 * Where dimensions attach: reference planes (explicit 0, the default), faces (1) or centerlines
 * (2).
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DimensionReferenceType
    {
        [Description("By Reference Planes")]
        ByReferencePlanes = 0,
        [Description("By Faces")]
        ByFaces,
        [Description("By Centerlines")]
        Centerlines,
    }
}
