/*
 * Dimensioning choices, each with an explicit integer value from 0 to 52, a Description label and,
 * on every member but Along, an ElementType number. Members sharing an ElementType number form one
 * group. For example, InteriorDimensions through SectionWallOpenings (8–14) and WallToDatumGrid
 * through WallMidpoints (36–44) all carry -2000011. Because the values are explicit, reordering
 * lines does not renumber them.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DimensionOption
    {
        /// <summary>
        /// None is 0 and carries ElementType -1, a number no other member uses.
        /// </summary>
        [Description("None: None"), ElementType(-1)]
        None = 0,

        /// <summary>
        /// AllElements and AlignedElementsOnly share -2001320 with Stairs (45), so grouping by that
        /// number puts all three together.
        /// </summary>
        [Description("All Elements"), ElementType(-2001320)]
        AllElements = 1,

        [Description("Aligned Elements Only"), ElementType(-2001320)]
        AlignedElementsOnly = 2,

        /// <summary>
        /// Labels name the views an option is meant for (Plan, Plan/Elevation, Elevation, Section).
        /// The prefix is followed by either a colon or a dash.
        /// </summary>
        [Description("Plan: Ducts To Datum Grids"), ElementType(-2008000)]
        DuctsToDatumGrid = 3,

        [Description("Plan/Elevation: Duct Length"), ElementType(-2008000)]
        DuctsLength = 4,

        [Description("Plan: Vertical Pipes To Datum Grid"), ElementType(-2008044)]
        PipesToDatumGrid = 5,

        [Description("Plan/Elevation: Pipe Length"), ElementType(-2008044)]
        PipesLength = 6,

        [Description("Plan/Elevation: Cable Tray Length"), ElementType(-2008130)]
        CableTraysLength = 7,

        [Description("Plan - Interior Walls"), ElementType(-2000011)]
        InteriorDimensions = 8,

        [Description("Plan - Exterior Rough Openings"), ElementType(-2000011)]
        ExteriorRoughOpeningsDimensions = 9,

        [Description("Plan - Exterior Length & Center Openings"), ElementType(-2000011)]
        OverallExteriorWallAndCenterOpeningsDimension = 10,

        [Description("Plan - Overall Exterior Wall Length"), ElementType(-2000011)]
        OverallExteriorWallDimension = 11,

        [Description("Plan - Overall Building"), ElementType(-2000011)]
        OverallBuildingDimension = 12,

        [Description("Elevation - Curtain Wall"), ElementType(-2000011)]
        CurtainWallDimension = 13,

        [Description("Section - Wall Height and Openings"), ElementType(-2000011)]
        SectionWallOpenings = 14,

        /// <summary>
        /// GridOverall and LevelOverall both read "Overall", and GridIndividual and LevelIndividual
        /// both read "Individual". The label alone does not identify the member without its
        /// ElementType group.
        /// </summary>
        [Description("Overall"), ElementType(-2000220)]
        GridOverall = 15,

        [Description("Individual"), ElementType(-2000220)]
        GridIndividual = 16,

        [Description("Overall"), ElementType(-2000240)]
        LevelOverall = 17,

        [Description("Individual"), ElementType(-2000240)]
        LevelIndividual = 18,

        /// <summary>
        /// DoorOpenings and WindowOpenings both read "Openings" and differ only in their value and
        /// ElementType number.
        /// </summary>
        [Description("Openings"), ElementType(-2000023)]
        DoorOpenings = 19,

        [Description("Openings"), ElementType(-2000014)]
        WindowOpenings = 20,

        /// <summary>
        /// AirTerminals through StructuralColumns (21–32) have empty labels. Each one is told apart
        /// only by its name, value and ElementType number.
        /// </summary>
        [Description(""), ElementType(-2008013)]
        AirTerminals = 21,

        [Description(""), ElementType(-2000100)]
        Columns = 22,

        [Description(""), ElementType(-2001040)]
        ElectricalEquipments = 23,

        [Description(""), ElementType(-2001060)]
        ElectricalFixtures = 24,

        [Description(""), ElementType(-2000080)]
        Furniture = 25,

        [Description(""), ElementType(-2000151)]
        GenericModel = 26,

        [Description(""), ElementType(-2001120)]
        LightingFixtures = 27,

        [Description(""), ElementType(-2001140)]
        MechanicalEquipment = 28,

        [Description(""), ElementType(-2008234)]
        PlumbingEquipment = 29,

        [Description(""), ElementType(-2001160)]
        PlumbingFixtures = 30,

        [Description(""), ElementType(-2001350)]
        SpecialtyEquipment = 31,

        [Description(""), ElementType(-2001330)]
        StructuralColumns = 32,

        /// <summary>
        /// The two Pipework options share one ElementType number, and FabricationHangerToDatumGrid
        /// has its own.
        /// </summary>
        [Description("Plan: Vertical Pipework To Datum Grid"), ElementType(-2008208)]
        MEPFabricationPipeworkVerticalToDatumGrid = 33,

        [Description("Plan: Horizontal Pipework To Datum Grid"), ElementType(-2008208)]
        MEPFabricationPipeworkHorizontalToDatumGrid = 34,

        [Description("Plan: Hanger Center To Datum Grid"), ElementType(-2008203)]
        FabricationHangerToDatumGrid = 35,

        [Description("Plan - Wall To Datum Grid"), ElementType(-2000011)]
        WallToDatumGrid = 36,
        [Description("Plan - Entire Wall Assembly"), ElementType(-2000011)]
        EntireAssembly = 37,
        [Description("Plan - Wall Core Faces"), ElementType(-2000011)]
        CoreFaces = 38,
        [Description("Plan - Wall Faces"), ElementType(-2000011)]
        Faces = 39,
        [Description("Plan - Wall Centerline"), ElementType(-2000011)]
        WallCenterline = 40,
        [Description("Plan - Wall Openings"), ElementType(-2000011)]
        Openings = 41,
        [Description("Plan - Stairs Risers"), ElementType(-2000011)]
        StairsRisers = 42,
        [Description("Plan - Tread Length"), ElementType(-2000011)]
        TreadLength = 43,
        [Description("Plan - Wall Midpoints"), ElementType(-2000011)]
        WallMidpoints = 44,
        /// <summary>
        /// Stairs through LocationCenterline (45–50) reuse, in turn, the numbers -2001320,
        /// -2008000, -2008044, -2008130, -2008208 and -2008203 from earlier entries. Grouping by
        /// ElementType therefore places each of them with those earlier entries.
        /// </summary>
        [Description("Stairs"), ElementType(-2001320)]
        Stairs = 45,
        [Description("Tagged Room Separation"), ElementType(-2008000)]
        TaggedRoomSeparation = 46,
        [Description("Center Overall"), ElementType(-2008044)]
        CenterOverall = 47,
        [Description("Union of Host Openings"), ElementType(-2008130)]
        UnionOfHostOpenings = 48,
        [Description("Exclude Finished Face"), ElementType(-2008208)]
        ExcludeFinishedFace = 49,
        [Description("Location Centerline"), ElementType(-2008203)]
        LocationCenterline = 50,
        /// <summary>
        /// Along (51) is the only member without an ElementType attribute.
        /// </summary>
        [Description("Along")]
        Along = 51,
        /// <summary>
        /// SpotElevation (52) shares -2000240 with LevelOverall and LevelIndividual.
        /// </summary>
        [Description("Elevation: Level Spot Elevations"), ElementType(-2000240)]
        SpotElevation = 52,
    }
}
