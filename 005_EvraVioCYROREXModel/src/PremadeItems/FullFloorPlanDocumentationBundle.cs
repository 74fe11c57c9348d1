/*
 * Assembles a six-step bundle for floor plan documentation. Views are first made per scope box
 * from existing elements; interior wall dimensions, grid dimensions and tags then run on what came
 * before, and finally sheets are created and views are placed on them. Each step comes from a
 * small static factory that creates the task and sets its ElementSelectionOptions. Only the first
 * step reads from the model; every later one uses ElementsPreviousTask, so the constructor's list
 * order is the order in which data flows.
 */
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Model;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.PremadeItems;

public class FullFloorPlanDocumentationBundle : CYROREXBundle
{
    public FullFloorPlanDocumentationBundle()
    {
        Name = LanguageConverterTaskBundleNames.FullFloorPlanDocumentationBundle();

        Description = "Creates floor plans by scope box, dimensions interior walls and grids, " +
                      "tags walls, windows, rooms and doors, creates sheets and places views on sheets.";
        
        // Each later step takes its input from the step before it, so inserting, removing or
        // reordering entries changes what every following task receives.
        Tasks = new List<CYROREXTask>
        {
            CreateViewsByScopeBoxesTaskCreation(),
            CreateInteriorWallDimensionsTaskCreation(),
            CreateGridDimensionsTaskCreation(),
            CreateTagWallsWindowsRoomAndDoorsTaskCreation(),
            CreateSheetsByScopeBoxTaskCreation(),
            CreatePlaceSheetsViewsTaskCreation()
        };

        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Bundle,TaskObject.View);
        TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
    }
    
  
    
    private static CreateViewsByScopeBoxesTask CreateViewsByScopeBoxesTaskCreation()
    {
        var creatingViewsByScopeBoxes = new CreateViewsByScopeBoxesTask();
        // This is the only step that reads existing model elements; it feeds the rest of the
        // chain.
        creatingViewsByScopeBoxes.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ExistingElements };

        return creatingViewsByScopeBoxes;
    }

    private static InteriorWallDimensionsTask CreateInteriorWallDimensionsTaskCreation()
    {
        var interiorWallDimensions = new InteriorWallDimensionsTask();
        // This step and the two that follow each take their input from the task just before them.
        interiorWallDimensions.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask };

        return interiorWallDimensions;
    }

    private static GridDimensionsTask CreateGridDimensionsTaskCreation()
    {
        var gridDimensions = new GridDimensionsTask();
        gridDimensions.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask };

        return gridDimensions;
    }

    private static TagWallsWindowsRoomAndDoorsTask CreateTagWallsWindowsRoomAndDoorsTaskCreation()
    {
        var tagWallsWindowsRoomAndDoors = new TagWallsWindowsRoomAndDoorsTask();
        tagWallsWindowsRoomAndDoors.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask };

        return tagWallsWindowsRoomAndDoors;
    }

    private static CreateSheetsByScopeBoxTask CreateSheetsByScopeBoxTaskCreation()
    {
        var sheetsByRoom = new CreateSheetsByScopeBoxTask();
        // Two options are set here, and the loop below also switches every selection list the task
        // already holds to ElementsPreviousTask, replacing whatever option each list had by
        // default.
        sheetsByRoom.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask, ElementSelectionOption.ElementsPreviousTask };

        // If the task starts with an empty ElementSelectionLists, the loop does nothing and only
        // the options above apply.
        foreach (var esl in sheetsByRoom.ElementSelectionLists)
        {
            esl.ElementSelectionOptionSelected = ElementSelectionOption.ElementsPreviousTask;
        }

        return sheetsByRoom;
    }

    private static PlaceSheetsViewsBySheetTask CreatePlaceSheetsViewsTaskCreation()
    {
        var viewsBySheets = new PlaceSheetsViewsBySheetTask();
        // Unlike in the enlarged plans bundle, placement keeps its default sheet pack settings;
        // only its inputs are redirected to earlier tasks.
        viewsBySheets.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask, ElementSelectionOption.ElementsPreviousTask };

        return viewsBySheets;
    }


}
