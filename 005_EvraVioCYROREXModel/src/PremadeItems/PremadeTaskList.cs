/*
 * Lists the premade tasks in one fixed order. Tasks is an expression-bodied property, so every
 * read builds a new array and constructs every task again. No instance is shared between reads, or
 * with MEPDocumentationBundle, which creates its own task objects. The dimension task constructors
 * shown here read CYROREXState.Instance as they run.
 */
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Task;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    /// <summary>
    /// The class holds no state. The whole catalogue is the array built inside the Tasks getter.
    /// </summary>
    public static class PremadeTaskList
    {
        /// <summary>
        /// The getter runs every listed constructor, so reading Tasks needs CYROREXState.Instance
        /// ready and creates a full set of task objects each time. Callers that read the property
        /// twice get different instances, so edits made to tasks from one read are not seen in the
        /// next. The array order is the enumeration order.
        /// </summary>
        public static IEnumerable<CYROREXTask> Tasks => new CYROREXTask[] {
            new CreateViewsByLevelsTask(),
            new CreateViewsByScopeBoxesTask(),
            new CreateViewsByRoomsTask(),
            new CreateViewsByCategoryTask(),
            new CreateLegendsByCategoryTask(),
            new CreateViewsByAssemblyTask(),
            new DimensionViewsByCategoryTask(),
            new DimensionViewsBySheetTask(),
            new TagViewsByCategoryTaskTask(),
            new TagSheetsByCategoryTaskTask(),
            new CreateSheetsByLevelTask(),
            new CreateSheetsByScopeBoxTask(),
            new CreateSheetsByRoomTask(),
            new CreateSheetsByCategoryTask(),
            new CreateSheetsByAssemblyTask(),
            new ImportSheetsByExcelTask(),
            new PlaceSheetsViewsBySheetTask(),
            new CreateRoomCalloutsTask(),
            new CreateRoomElevationsTask(),
            new ExteriorWallDimensionsTask(),
            new InteriorWallDimensionsTask(),
            new RoomDimensionsTask(),
            new WallSectionDimensionsTask(),
            new TagCurtainPanelsTask(),
            new TagWallsWindowsRoomAndDoorsTask(),
            new DimensionWallsAndGridsComposerDimensionsTask(),
            new TagFloorsTask(),
            new TagCeilingsTask(),
            new CaseworkDimensionsTask(),
            new DoorWindowDimensionsTask(),
            new CeilingDimensionsTask(),
            new FloorDimensionsTask(),
            new FurnitureDimensionsTask(),
            new LevelDimensionsTask(),
            new RailingDimensionsTask(),
            new SpecialtyEquipmentDimensionsTask(),
            new ColumnDimensionsTask(),
            new CreateStructuralPlansByLevelTask(),
            new CreateStructuralPlansByScopeBoxTask(),
            new StructuralFoundationDimensionsTask(),
            new StructuralFramingDimensionsTask(),
            new TagColumnsTask(),
            new GridDimensionsTask(),
            new TagStructuralFramingTask(),
            new TagStructuralFoundationsTask(),
            new CreateMechanicalPlansByLevelTask(),
            new CreateMechanicalPlansByScopeBoxTask(),
            new GenericModelsDimensionsTask(),
            new TagMechanicalEquipmentTask(),
            new DuctDimensionsTask(),
            new AirTerminalDimensionsTask(),
            new MechanicalEquipmentDimensionsTask(),
            new MEPFabricationDimensionsTask(),
            new CreateFireProtectionPlansByLevelTask(),
            new CreateFireProtectionPlansByScopeBoxTask(),
            new CreateElectricalPlansByLevelTask(),
            new CreateElectricalPlansByScopeBoxTask(),
            new LightingFixturesDimensionsTask(),
            new TagElectricalEquipmentTask(),
            new TagLightingFixturesTask(),
            new CableTrayDimensionsTask(),
            new ElectricalEquipmentDimensionsTask(),
            new ElectricalFixtureDimensionsTask(),
            new CreatePlumbingPlansByLevelTask(),
            new CreatePlumbingPlansByScopeBoxTask(),
            new PlumbingFixturesDimensionsTask(),
            new TagPlumbingFixturesTask(),
            new PipeDimensionsTask(),
            new CreateSpotElevationsTask(),
            new CreateSpotCoordinatesTask(),
            new CreateSmartAnnotationTask()

        };
    }
}
