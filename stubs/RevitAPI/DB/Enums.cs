// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        Undefined = 0,
        FloorPlan = 1,
        CeilingPlan = 2,
        Elevation = 3,
        ThreeD = 4,
        Schedule = 5,
        DrawingSheet = 6,
        ProjectBrowser = 7,
        Report = 8,
        DraftingView = 10,
        Legend = 11,
        SystemBrowser = 12,
        EngineeringPlan = 115,
        AreaPlan = 116,
        Section = 117,
        Detail = 118,
        CostReport = 119,
        LoadsReport = 120,
        PresureLossReport = 121,
        ColumnSchedule = 122,
        PanelSchedule = 123,
        Walkthrough = 124,
        Rendering = 125,
        SystemsAnalysisReport = 126,
        Internal = 214,
    }

    public enum ViewFamily
    {
        Invalid = 0,
        ThreeDimensional = 101,
        Walkthrough = 102,
        ImageView = 103,
        CostReport = 104,
        Drafting = 105,
        Legend = 106,
        StructuralPlan = 107,
        FloorPlan = 108,
        CeilingPlan = 109,
        AreaPlan = 110,
        Elevation = 111,
        Section = 112,
        Detail = 113,
        Schedule = 114,
        SheetView = 115,
        GraphicalColumnSchedule = 116,
        PanelSchedule = 117,
        LoadsReport = 118,
        PressureLossReport = 119,
    }

    public enum ViewDetailLevel
    {
        Undefined = 0,
        Coarse = 1,
        Medium = 2,
        Fine = 3,
    }

    public enum DisplayStyle
    {
        Undefined = 0,
        Wireframe = 1,
        HLR = 2,
        Shading = 3,
        ShadingWithEdges = 4,
        Rendering = 5,
        Realistic = 6,
        FlatColors = 7,
        RealisticWithEdges = 8,
    }

    public enum ViewDuplicateOption
    {
        Duplicate = 0,
        AsDependent = 1,
        WithDetailing = 2,
    }

    public enum ViewDiscipline
    {
        Architectural = 1,
        Structural = 2,
        Mechanical = 4,
        Electrical = 8,
        Plumbing = 16,
        Coordination = 4095,
    }

    public enum PlanViewPlane
    {
        TopClipPlane = 0,
        CutPlane = 1,
        BottomClipPlane = 2,
        UnderlayBottom = 3,
        ViewDepthPlane = 4,
    }

    public enum StorageType
    {
        None = 0,
        Integer = 1,
        Double = 2,
        String = 3,
        ElementId = 4,
    }

    public enum FamilyInstanceReferenceType
    {
        Left = 0,
        CenterLeftRight = 1,
        Right = 2,
        Front = 3,
        CenterFrontBack = 4,
        Back = 5,
        Bottom = 6,
        CenterElevation = 7,
        Top = 8,
        NotAReference = 12,
        StrongReference = 13,
        WeakReference = 14,
    }

    public enum WallKind
    {
        Unknown = -1,
        Basic = 0,
        Curtain = 1,
        Stacked = 2,

        /// <summary>Named by the add-in's callers; the stand-in reads it from model files like any other kind.</summary>
        Exterior = 3,
    }

    public enum WallCrossSection
    {
        Vertical = 0,
        SingleSlanted = 1,
        Tapered = 2,
    }

    public enum WallLocationLine
    {
        WallCenterline = 0,
        CoreCenterline = 1,
        FinishFaceExterior = 2,
        FinishFaceInterior = 3,
        CoreExterior = 4,
        CoreInterior = 5,
    }

    public enum ShellLayerType
    {
        Exterior = 0,
        Interior = 1,
    }

    public enum LeaderEndCondition
    {
        Attached = 0,
        Free = 1,
    }

    public enum TagOrientation
    {
        Horizontal = 0,
        Vertical = 1,
        AnyModelDirection = 2,
    }

    public enum TagMode
    {
        TM_ADDBY_CATEGORY = 0,
        TM_ADDBY_MULTICATEGORY = 1,
        TM_ADDBY_MATERIAL = 2,
    }

    public enum SpatialElementTagOrientation
    {
        Horizontal = 0,
        Vertical = 1,
        Model = 2,
    }

    public enum SpatialElementBoundaryLocation
    {
        Finish = 0,
        Center = 1,
        CoreBoundary = 2,
        CoreCenter = 3,
    }

    public enum TextNoteLeaderTypes
    {
        TNLT_STRAIGHT_R = 0,
        TNLT_STRAIGHT_L = 1,
        TNLT_ARC_R = 2,
        TNLT_ARC_L = 3,
    }

    public enum HorizontalTextAlignment
    {
        Left = 1,
        Center = 2,
        Right = 4,
    }

    public enum RenderNodeAction
    {
        Proceed = 0,
        Skip = 1,
    }

    public enum FailureResolutionType
    {
        Invalid = -1,
        Default = 0,
        MoveElements = 1,
        DeleteElements = 2,
        SkipElements = 3,
        DetachElements = 4,
        FixElements = 5,
        CreateElements = 6,
        QuitEditMode = 7,
        UnlockConstraints = 8,
        SetValue = 9,
        SaveDocument = 10,
        ShowElements = 11,
        Others = 12,
        Fix = 13,
    }

    public enum FailureProcessingResult
    {
        Continue = 0,
        ProceedWithRollBack = 1,
        ProceedWithCommit = 2,
        WaitForUserInput = 3,
    }

    public enum FailureSeverity
    {
        None = 0,
        Warning = 1,
        Error = 2,
        DocumentCorruption = 3,
    }

    public enum TransactionStatus
    {
        Uninitialized = 0,
        Started = 1,
        RolledBack = 2,
        Committed = 3,
        Pending = 4,
        Error = 5,
        Proceed = 6,
    }

    public enum ChangePriority
    {
        GridsLevelsReferencePlanes = 0,
        Structure = 1,
        FloorsRoofsStructuralWalls = 2,
        Views = 3,
        MEPAccessoriesFittingsSegmentsWires = 4,
        MEPCalculations = 5,
        MEPFixtures = 6,
        MEPSystems = 7,
        DoorsOpeningsWindows = 8,
        InteriorWalls = 9,
        RoomsSpacesZones = 10,
        FreeStandingComponents = 11,
        Annotations = 12,
        Rebar = 13,
    }

    public enum DisplayUnit
    {
        IMPERIAL = 0,
        METRIC = 1,
    }

    public enum FindReferenceTarget
    {
        Element = 0,
        Mesh = 1,
        Edge = 2,
        Curve = 3,
        Face = 4,
        All = 5,
    }

    public enum DatumExtentType
    {
        Model = 0,
        ViewSpecific = 1,
    }

    public enum DatumEnds
    {
        End0 = 0,
        End1 = 1,
    }

    public enum AssemblyDetailViewOrientation
    {
        ElevationTop = 0,
        ElevationBottom = 1,
        ElevationLeft = 2,
        ElevationRight = 3,
        ElevationFront = 4,
        ElevationBack = 5,
        DetailSectionA = 6,
        DetailSectionB = 7,
        HorizontalDetail = 8,
    }

    public enum DimensionStyleType
    {
        Linear = 0,
        Angular = 1,
        Radial = 2,
        ArcLength = 3,
        SpotElevation = 4,
        SpotCoordinate = 5,
        SpotSlope = 6,
        Diameter = 7,
        LinearFixed = 8,
        DiameterLinked = 9,
        AlignmentStationLabel = 10,
    }

    public enum CategoryType
    {
        Invalid = 0,
        Model = 1,
        Annotation = 2,
        Internal = 3,
        AnalyticalModel = 4,
    }

    public enum ElementTypeGroup
    {
        WallType = 0,
        FloorType = 1,
        TextNoteType = 4,
        LinearDimensionType = 8,
        ViewportType = 30,
        TitleBlockType = 50,
    }

    public enum ElementReferenceType
    {
        REFERENCE_TYPE_NONE = 0,
        REFERENCE_TYPE_LINEAR = 1,
        REFERENCE_TYPE_SURFACE = 2,
        REFERENCE_TYPE_FOREIGN = 3,
        REFERENCE_TYPE_INSTANCE = 4,
        REFERENCE_TYPE_CUT_EDGE = 5,
        REFERENCE_TYPE_MESH = 6,
    }

    public enum ConnectorType
    {
        Invalid = 0,
        End = 1,
        Curve = 2,
        Physical = 19,
        Logical = 128,
    }

    public enum ConnectorProfileType
    {
        Invalid = -1,
        Round = 0,
        Rectangular = 1,
        Oval = 2,
    }

    public enum FlowDirectionType
    {
        Bidirectional = 0,
        In = 1,
        Out = 2,
    }

    public enum ZoomFitType
    {
        FitToPage = 0,
        Zoom = 1,
    }

    public enum ImageResolution
    {
        DPI_72 = 0,
        DPI_150 = 1,
        DPI_300 = 2,
        DPI_600 = 3,
    }

    public enum ImageFileType
    {
        BMP = 0,
        JPEGLossless = 1,
        JPEGMedium = 2,
        JPEGSmallest = 3,
        PNG = 4,
        TARGA = 5,
        TIFF = 6,
    }

    public enum ExportRange
    {
        CurrentView = 0,
        VisibleRegionOfCurrentView = 1,
        SetOfViews = 2,
    }

    public enum FitDirectionType
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum CurveElementType
    {
        Invalid = -1,
        ModelCurve = 0,
        DetailCurve = 1,
        SymbolicCurve = 2,
        CurveByPoints = 3,
        RoomSeparation = 4,
        SpaceSeparation = 5,
        AreaSeparation = 6,
    }

    public enum UnitSystem
    {
        Imperial = 0,
        Metric = 1,
    }
}
