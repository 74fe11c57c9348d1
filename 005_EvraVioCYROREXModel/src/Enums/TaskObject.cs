/*
 * Kinds of object a task works on, numbered by position from Room = 0 to Callout = 30. Only some
 * members carry a Description label.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum TaskObject
    {
        Room = 0,
        Level,
        Legend,
        Element,
        [Description("Element Type")]
        ElementType,
        View,
        Sheet,
        [Description("Scope Box")]
        ScopeBox,
        Parameter,
        Revision,
        Phase,
        Spreadsheet,
        Category,
        Assembly,
        /// <summary>
        /// None is 14, not 0, so an unassigned field of this type reads as Room rather than None.
        /// </summary>
        None,
        Viewport,
        Selection,
        /// <summary>
        /// Labels can differ from names. ScheduleSheetInstance (17) is shown as "Schedule on
        /// Sheet", and SheetCreationGeneric (25) as "Sheet (Generic)".
        /// </summary>
        [Description("Schedule on Sheet")]
        ScheduleSheetInstance,
        Schedule,
        Text,
        Grid,
        [Description("Annotation Symbol")]
        AnnotationSymbol,
        Insert,
        Plan,
        [Description("IFC Entity")]
        IfcEntity,
        [Description("Sheet (Generic)")]
        SheetCreationGeneric,
        [Description("Sheet from Excel Data")]
        CreateSheetWithExcelData,
        [Description("Elevation / Section")]
        ElevationSection,
        [Description("Assembly Drawings")]
        AssemblyDrawings,
        Reporting,
        Callout,
    }
}
