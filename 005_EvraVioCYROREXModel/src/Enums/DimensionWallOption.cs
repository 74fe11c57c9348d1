/*
 * Wall-dimension choices with explicit values 0–7. The member names match wall entries in
 * DimensionOption, but the numbers and label separators differ. For example, InteriorDimensions is
 * 0 here and 8 there, so casting an integer between the two types does not carry the choice
 * across.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DimensionWallOption
    {
        [Description("Plan: Interior Walls")]
        InteriorDimensions = 0,

        [Description("Plan: Exterior Rough Openings")]
        ExteriorRoughOpeningsDimensions = 1,

        [Description("Plan: Exterior Length & Center Openings")]
        OverallExteriorWallAndCenterOpeningsDimension = 2,

        [Description("Plan: Overall Exterior Wall Length")]
        OverallExteriorWallDimension = 3,

        [Description("Plan: Overall Building")]
        OverallBuildingDimension = 4,

        [Description("Elevation: Curtain Wall")]
        CurtainWallDimension = 5,

        [Description("Section: Wall Height and Openings")]
        SectionWallOpenings = 6,

        /// <summary>
        /// WallToDatumGrid is 7 here but 36 in DimensionOption.
        /// </summary>
        [Description("Plan: Wall To Datum Grid")]
        WallToDatumGrid = 7,
    }
}
