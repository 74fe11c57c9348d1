/*
 * Assembles a four-step bundle: room elevations from existing elements, tagging of what that step
 * produced, sheet creation by category, and placement of views on sheets. Each factory creates its
 * task and sets where it takes elements from. The sheet factory also rewrites the first naming
 * unit of the default sheet naming scheme. The sheet step reads existing elements rather than the
 * tagging output, while the final placement step reads from previous tasks.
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
using System.Linq;

namespace EvraVio.CYROREX.Model.PremadeItems;

public class InteriorElevationsBundle : CYROREXBundle
{
    public InteriorElevationsBundle()
    {
        Name = LanguageConverterTaskBundleNames.InteriorElevationsBundle();

        Description = "Creates room elevations, tags windows, rooms and doors, " +
                      "creates sheets by category and places views on sheets.";
        
        Tasks = new List<CYROREXTask>
        {
            CreateRoomElevationsTaskCreation(),
            CreateTagWindowsRoomsAndDoorsTaskCreation(),
            CreateSheetsByCategoryTaskCreation(),
            CreatePlaceSheetsViewsTaskCreation()
        };

        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Bundle,TaskObject.View);
        TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
    }

    private static CreateRoomElevationsTask CreateRoomElevationsTaskCreation()
    {
        var roomElevations = new CreateRoomElevationsTask();
        roomElevations.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ExistingElements };
        
        return roomElevations;
    }

    private static TagWindowsRoomsAndDoorsTask CreateTagWindowsRoomsAndDoorsTaskCreation()
    {
        var tagWindowsRoomsAndDoors = new TagWindowsRoomsAndDoorsTask();
        // Tagging works on the elevations just created, so it must stay directly after the
        // elevation step.
        tagWindowsRoomsAndDoors.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask };

        return tagWindowsRoomsAndDoors;
    }

    private static CreateSheetsByCategoryTask CreateSheetsByCategoryTaskCreation()
    {
        var sheetsByCategory = new CreateSheetsByCategoryTask();

        // The as-cast yields null when Settings is some other type; the pattern test below then
        // fails, and the task is returned with only its selection options changed.
        var setting = (sheetsByCategory.Settings as SheetCreationSettings);

        // A rename happens only when the first naming scheme unit is a UserNamingUnit. Any other
        // first unit, or an empty scheme, leaves both the naming and UseAsGenericTask unchanged.
        if (setting is SheetCreationSettings settings && 
            settings.SheetNaming.GetNamingSchemeUnits()
                .FirstOrDefault() is UserNamingUnit userNamingUnit)
        {
            // setting and settings refer to the same object, so either name could be used here.
            setting.UseAsGenericTask = true;
            userNamingUnit.Value = LanguageConverterTaskBundleNames.InteriorElevations();
        }
        
        // This step picks existing elements, so it does not depend on the tagging step's output.
        sheetsByCategory.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ExistingElements };

        return sheetsByCategory;
    }

    private static PlaceSheetsViewsBySheetTask CreatePlaceSheetsViewsTaskCreation()
    {
        var viewsBySheets = new PlaceSheetsViewsBySheetTask();

        // Placement reads both inputs from earlier tasks, so it must stay last in the
        // constructor's list.
        viewsBySheets.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask, ElementSelectionOption.ElementsPreviousTask };

        return viewsBySheets;
    }
}
