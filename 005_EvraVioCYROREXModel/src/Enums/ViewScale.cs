/*
 * Scale tiers from Site = 0 to Element = 4. Only BuildingFloor has a label, and no converter is
 * attached.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    public enum ViewScale
    {
        Site = 0,
        [Description("Building/Floor")]
        BuildingFloor,
        Room,
        Area,
        Element,
    }
}
