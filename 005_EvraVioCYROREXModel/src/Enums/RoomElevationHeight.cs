/*
 * Height choices. BottomOfFloorOrRoof is explicitly 0 and the rest follow by position. The first
 * five labels name heights taken from elements.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum RoomElevationHeight
    {
        [Description("Bottom of Floor/Roof")]
        BottomOfFloorOrRoof = 0,
        [Description("Bottom of Ceiling/Floor")]
        BottomOfCeilingOrFloor,
        [Description("Room Height")]
        RoomHeight,
        [Description("Top of Wall")]
        TopOfWall,
        [Description("Top of Ceiling/Floor")]
        TopOfCeilingOrFloor,
        /// <summary>
        /// The last two are fixed lengths rather than element heights: TwoMeters is 5 and OneMeter
        /// is 6.
        /// </summary>
        [Description("2 m")]
        TwoMeters,
        [Description("1 m")]
        OneMeter,
    }
}
