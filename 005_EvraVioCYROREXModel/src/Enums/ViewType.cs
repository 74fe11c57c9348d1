/*
 * View kinds, numbered by position after All = 0, so an unset field means all view types. The list
 * holds standard kinds (1–10), None (11), assembly kinds labelled "(Assemblies)" (12–22) and
 * further kinds appended after them (23–35, ending at Camera).
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ViewType
    {
        [Description("All View Types")]
        All = 0,
        /// <summary>
        /// Plan is labelled "Floor Plan". ReflectedCeilingPlan (4), StructuralPlan (5) and AreaPlan
        /// (6) are separate members, so a test for Plan alone does not match them.
        /// </summary>
        [Description("Floor Plan")]
        Plan,
        [Description("Elevation")]
        Elevation,
        [Description("Section")]
        Section,
        [Description("Reflected Ceiling Plan")]
        ReflectedCeilingPlan,
        [Description("Structural Plan")]
        StructuralPlan,
        [Description("Area Plan")]
        AreaPlan,
        [Description("Detail")]
        Detail,
        [Description("Drafting Views")]
        DraftingViews,
        [Description("3D")]
        ThreeD,
        [Description("Schedule")]
        Schedule,
        /// <summary>
        /// None is 11, not 0, and a zero value means All.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// SectionA to CategorySchedule (12–22) are the only members whose labels end in
        /// "(Assemblies)". AssemblyView and the later assembly kinds are labelled without it.
        /// </summary>
        [Description("Section A (Assemblies)")]
        SectionA,
        [Description("Section B (Assemblies)")]
        SectionB,
        [Description("Elevation Top (Assemblies)")]
        ElevationTop,
        [Description("Elevation Bottom (Assemblies)")]
        ElevationBottom,
        [Description("Elevation Left (Assemblies)")]
        ElevationLeft,
        [Description("Elevation Right (Assemblies)")]
        ElevationRight,
        [Description("Elevation Front (Assemblies)")]
        ElevationFront,
        [Description("Elevation Back (Assemblies)")]
        ElevationBack,
        [Description("Part List (Assemblies)")]
        PartList,
        [Description("Material Take Off (Assemblies)")]
        MaterialTakeOff,
        [Description("Category Schedule (Assemblies)")]
        CategorySchedule,
        [Description("Assembly View")]
        AssemblyView,
        [Description("Assembly 3D View")]
        Assembly3DView,
        [Description("Room Elevation")]
        RoomElevation,
        [Description("Interior Elevation")]
        ElevationInterior,
        [Description("Assembly Plan View")]
        AssemblyPlanView,
        [Description("Assembly List View")]
        AssemblyListView,
        [Description("Assembly Schedules")]
        AssemblyScheduling,
        [Description("BCF")]
        BCF,
        [Description("Zone")]
        Zone,
        [Description("Room Tag")]
        RoomTag,
        [Description("Legend")]
        Legend,
        [Description("Callout")]
        Callout,
        [Description("Camera")]
        Camera,
    }
}
