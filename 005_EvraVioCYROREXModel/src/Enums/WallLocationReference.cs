/*
 * Reference lines for measuring walls, plus mullion and stair references. PlanCenterline is
 * explicitly 0 and the rest follow by position, ending at RiserEnd = 11.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum WallLocationReference
    {
        [Description("Plan: Wall Center Line")]
        PlanCenterline = 0,

        [Description("Plan: Core Center Line")]
        PlanCoreCenterline,

        [Description("Plan: Finish Face Exterior")]
        PlanFinishFaceExterior,

        [Description("Plan: Finish Face Interior")]
        PlanFinishFaceInterior,

        [Description("Plan: Core Exterior")]
        PlanCoreExterior,

        [Description("Plan: Core Interior")]
        PlanCoreInterior,

        /// <summary>
        /// Labels carry a prefix for the view kind (Plan, Wall Section, Elevation, Stairs), and the
        /// six Plan choices take 0–5. This section entry is 6.
        /// </summary>
        [Description("Wall Section: Wall Height and Openings")]
        SectionHeightAndOpenings,

        [Description("Elevation: Mullion's Width")]
        ElevationMullionWidths,

        [Description("Elevation: Mullion's Centerline")]
        ElevationCenterMullion,
        /// <summary>
        /// The three stair references (9–11) follow the mullion pair (7–8).
        /// </summary>
        [Description("Stairs: Nosing Start")]
        NosingStart,
        [Description("Stairs: Riser Start")]
        RiserStart,
        [Description("Stairs: Riser End")]
        RiserEnd,
    }
}
