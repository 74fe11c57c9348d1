/*
 * Leader shape: Straight is explicitly 0 and the default, and Shoulder is 1, labelled "With
 * shoulder".
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SpotLeaderStyle
    {
        [Description("Straight")]
        Straight = 0,
        [Description("With shoulder")]
        Shoulder,
    }
}
