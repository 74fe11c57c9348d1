/*
 * Declares four enums in the logger namespace: an outcome status, a source, application-level
 * actions and element-level actions. Most members carry a DescriptionAttribute whose text is a
 * readable label, which can be read back through reflection, while the member name stays the
 * identifier used in code. None of these enums set explicit values, so each member's number is its
 * position in the declaration, starting at zero.
 */
using System.ComponentModel;

// ReSharper disable InconsistentNaming

namespace EvraVio.CYROREX.Model.Logger
{
    /// <summary>
    /// Outcome values run from Success = 0 to Warning = 5 in declaration order, so default(Status)
    /// is Success, and inserting a member mid-list would shift the number of every member after it.
    /// </summary>
    public enum Status
    {
        [Description("Success")]
        Success,

        [Description("Success - See Notes")]
        SuccessSeeNotes,

        [Description("Partially Completed")]
        PartiallyCompleted,

        [Description("Failed")]
        Failed,
        /// <summary>
        /// The member name Drop differs from its label "Dropped", so code that matches by name must
        /// use Drop, while the label text reads Dropped.
        /// </summary>
        [Description("Dropped")]
        Drop,
        [Description("Warning")]
        Warning,
    }

    /// <summary>
    /// This is the only enum here without Description attributes; its members are Standard = 0,
    /// QuickStart = 1 and Copilot = 2.
    /// </summary>
    public enum LogSource
    {
        Standard, 
        QuickStart,
        Copilot
    }


    /// <summary>
    /// Holds 45 application-level actions, numbered by position from TaskCreated = 0 through
    /// EventHandlerFail = 44, each with its own label.
    /// </summary>
    public enum AppAction
    {
        [Description("Task Was Added")]
        TaskCreated,
        
        [Description("Task Was Duplicated")]
        TaskDuplicated,

        [Description("Task Duplication Failed")]
        TaskDuplicateFailed,
        
        [Description("Task Was Removed")]
        TaskDelete,

        [Description("Task Deletion Failed")]
        TaskDeleteFailed,

        [Description("Tasks Were Imported")]
        TaskImport,

        [Description("Tasks Were Exported")]
        TaskExport,

        [Description("Bundle Was Created")]
        BundleCreated,

        [Description("Bundle Was Duplicated")]
        BundleDuplicated,

        [Description("Task Was Added to Bundle")]
        TaskAddInsideBundle,

        [Description("Task Was Removed from Bundle")]
        TaskRemovedFromBundle,

        [Description("Task Was Duplicated Inside Bundle")]
        TaskDuplicatedInsideBundle,

        [Description("Bundle Was Removed")]
        BundleDelete,

        [Description("Export File Path Added")]
        AddExportFilePath,

        [Description("Export File Path Set")]
        SetExportFilePath,

        /// <summary>
        /// The wording of the label and the member name differ here, so searching by the label text
        /// will not find the name ItemInventoryCreation, or the reverse.
        /// </summary>
        [Description("Task Inventory Control Failed")]
        ItemInventoryCreation,
        
        [Description("Filters Loading")]
        FiltersLoading,

        [Description("List Filter Added")]
        ListFilterAdded,

        [Description("List Filter Deleted")]
        ListFilterDeleted,

        /// <summary>
        /// FilterEvaluator also appears in ElementAction with the same label, but
        /// AppAction.FilterEvaluator is 19 and ElementAction.FilterEvaluator is 4. They belong to
        /// distinct types, so they cannot be compared directly without casting both to int.
        /// </summary>
        [Description("Filter Evaluator Running")]
        FilterEvaluator,

        [Description("Element Selection List Created")]
        SelectableList,

        [Description("Sheet Schema Box Updated")]
        UpdateSheetSchemaBox,

        [Description("Main Window Closed")]
        MainWindowClose,

        [Description("Sheet Imported")]
        SheetImport,

        [Description("Live Sync Running")]
        LiveSyncing,

        [Description("Element Selection Changed")]
        SelectionChanged,

        [Description("Sheet Packing Settings Updated")]
        SheetPackingSettings,

        [Description("Bundles/Tasks Loading")]
        LoadingItems,

        [Description("Category Added to Task")]
        AddCategory,

        [Description("Element Selection")]
        ElementSelection,

        [Description("All Elements Selected")]
        SelectAllElements,

        [Description("All Elements Deselected")]
        DeSelectAllElements,

        [Description("Sheet Pack Editor Loaded")]
        SheetPackEditorLoaded,

        [Description("Sheet Pack Layout Added")]
        SheetPackLayoutAdded,

        [Description("Sheet Pack Layout Edited")]
        SheetPackLayoutEdited,

        [Description("Sheet Pack Zone Setting Item Added")]
        SheetPackZoneSettingItemAdded,

        [Description("Sheet Pack Zone Setting Item Deleted")]
        SheetPackZoneSettingItemDeleted,

        [Description("New Installer Downloaded")]
        NewInstallerDownloaded,

        [Description("Parameter Setter Loading")]
        ParameterSetterLoad,

        [Description("Naming Parameter Added")]
        AddingNamingParameter,

        [Description("Naming Parameter Deleted")]
        DeletingNamingParameter,

        [Description("View Removed from Sheet Group")]
        RemoveViewFromSheetGroup,

        [Description("View Added to Sheet Group")]
        AddedViewFromSheetGroup,

        [Description("View Selection Changed in Sheet Group")]
        ViewSelectionChangedInSheetGroup,

        [Description("Event Handler Failed")]
        EventHandlerFail

    }

    /// <summary>
    /// Holds 40 element-level actions, numbered from NameChanged = 0 to SmartAnnotationsCreated =
    /// 39. Most labels describe a completed change, mixed with status-like entries such as Error
    /// and Empty.
    /// </summary>
    public enum ElementAction
    {

        [Description("Name Changed")]
        NameChanged,

        [Description("Crop Box Set")]
        SetCropBox,

        [Description("Parameter Set")]
        SetParameter,

        [Description("View Rotated")]
        RotateView,

        [Description("Filter Evaluator Running")]
        FilterEvaluator,

        /// <summary>
        /// Error is value 5 of this enum and is unrelated to Status.Failed, which is a separate
        /// type with its own numbering.
        /// </summary>
        [Description("Error")]
        Error,

        [Description("Plan View Created")]
        CreatePlanView,

        [Description("RCP View Created")]
        CreateRCPView,

        [Description("Elevation View Created")]
        CreateElevationView,

        [Description("Section View Created")]
        CreateSectionView,

        [Description("3D View Created")]
        Create3DView,

        [Description("View Template Applied")]
        ViewTemplateApplied,

        [Description("Scope Box Parameter Updated")]
        UpdateScopeBoxParameter,

        [Description("Schedule Filter Set")]
        SetScheduleFilter,

        [Description("Schedule Created")]
        ScheduleCreated,

        [Description("Views Sorted")]
        SortingViews,

        [Description("Sheet Created")]
        CreateSheet,

        [Description("Sheet Number Changed")]
        SheetNumberChanged,

        [Description("Dimensions Created")]
        DimensionsCreated,

        [Description("Dimension Type Changed")]
        DimensionsTypesChanged,

        [Description("Family Reference Set")]
        FamilyReference,

        [Description("Elements Being Dimensioned")]
        ElementsBeingDimensioned,

        [Description("Tie Condition Applied")]
        DimensionTieCondition,

        [Description("Category Supported")]
        CategorySupported,

        [Description("Overall Building Dimensions")]
        OverallBuildingDimensions,

        [Description("Wall References Revised (Red Circles)")]
        ReviseWallReferences,

        [Description("By Line Dimensions Created")]
        ByLineDimensions,

        [Description("Walls and Family Instances Placed")]
        WallPlaced,

        [Description("Legend Dimensions Created")]
        LegendDimensions,

        [Description("Phase Changed")]
        ChangedPhase,

        [Description("Tags Created")]
        TagsCreated,

        [Description("Tags Collision Detected")]
        TagsCollision,

        [Description("View Placed")]
        PlacedView,

        [Description("View Placed with Overlap")]
        PlacedViewWithOverlap,

        [Description("Linked Support Added")]
        LinkedSupport,

        /// <summary>
        /// Empty is an ordinary member with value 35, not the default: default(ElementAction) is
        /// NameChanged, value 0.
        /// </summary>
        [Description("Empty")]
        Empty,

        [Description("Assembly View")]
        AssemblyView,

        [Description("Spot Elevations Created")]
        SpotElevationsCreated,

        [Description("Spot Coordinates Created")]
        SpotCoordinatesCreated,

        /// <summary>
        /// This is the last member, so members appended after it leave all existing numbers
        /// unchanged, whereas inserting one earlier would renumber everything below the insertion
        /// point.
        /// </summary>
        [Description("Smart Annotations Created")]
        SmartAnnotationsCreated,
    }
}
