/*
 * Builds a preset bundle of three chained tasks for room enlargements. The first creates plan
 * callouts and elevations for existing rooms, the second makes sheets, and the third packs views
 * onto those sheets in a two-column layout. Each task comes from a private static factory that
 * creates the task, adjusts its default settings in place, and sets where its elements come from.
 * The order of the Tasks list matters: the later two tasks use ElementsPreviousTask, so they take
 * their input from the task before them.
 */
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Model.PremadeItems;


public class EnlargedPlansBundle : CYROREXBundle
{
    public EnlargedPlansBundle()
    {
        Name = LanguageConverterTaskBundleNames.EnlargedPlansBundle();

        Description = "Creates enlarged plans and elevations of rooms, " +
                      "annotates the newly created views, creates sheets and place" +
                      " those views on sheets.";
        
        // The factories run in list order, and each later entry selects ElementsPreviousTask, so
        // reordering changes what every later step receives.
        Tasks = new List<CYROREXTask>
        {
            CreateViewsByRoomBundleTaskCreation(),
            CreateSheetsByRoomBundleTaskCreation(),
            PlaceViewsByRoomBundleTaskCreation()
        };

        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Bundle,TaskObject.View);
        TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
    }
    


    private static CreateViewsByRoomsTask CreateViewsByRoomBundleTaskCreation()
    {
        var viewsByRoomTask = new CreateViewsByRoomsTask();

        // Tuning needs the default Settings to be a ViewCreationSettings; otherwise the factory
        // returns null instead of a task.
        if (viewsByRoomTask.Settings is not ViewCreationSettings settings)
        {
            return null;
        }

        // Only the first plan entry is switched on and set to callout mode. If the defaults hold
        // no plan entry, this step is skipped without error; the elevation entry below follows the
        // same rule.
        var planSetting = settings.AllViewCreationSettings.FirstOrDefault(s => s.ViewType == ViewType.Plan);

        if (planSetting != null)
        {
            planSetting.MakeView = true;
            planSetting.CreationModeSelected = ViewCreationMode.Callout;
        }

        var elevationSetting = settings.AllViewCreationSettings
            .FirstOrDefault(s => s.ViewType == ViewType.Elevation);

        if (elevationSetting != null)
        {
            elevationSetting.MakeView = true;
        }
        
        
        // Rooms are picked from the model itself rather than from an earlier task, because this is
        // the bundle's first step.
        viewsByRoomTask.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ExistingElements };

        return viewsByRoomTask;
    }
    
    /// <summary>
    /// Builds a dimensioning task that takes its elements from the task before it, with default
    /// dimension settings.
    /// </summary>
    private static DimensionViewsByCategoryTask CreateDimensionViewsByCategoryBundleTaskCreation()
    {
        var dimensionsByCategory = new DimensionViewsByCategoryTask();
        dimensionsByCategory.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask };

        return dimensionsByCategory;
    }
    
    private static TagViewsByCategoryTaskTask CreateTagViewsByCategoryBundleTaskCreation()
    {
        var tagsByCategory = new TagViewsByCategoryTaskTask();
        tagsByCategory.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask };

        return tagsByCategory;
    }
    
    private static CreateSheetsByRoomTask CreateSheetsByRoomBundleTaskCreation()
    {
        var sheetsByRoom = new CreateSheetsByRoomTask();
        sheetsByRoom.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask };

        return sheetsByRoom;
    }

    private static PlaceSheetsViewsBySheetTask PlaceViewsByRoomBundleTaskCreation()
    {
        var viewsBySheets = new PlaceSheetsViewsBySheetTask();
        
        // As with the view task, the default Settings must be a SheetPackSettings, or the factory
        // returns null.
        if (viewsBySheets.Settings is not SheetPackSettings settings)
        {
            return null;
        }
        
        settings.SheetPackItemSetting = SheetPackItemSetting.SingleItemPerSheet;
        settings.SheetPackOverflowSetting = SheetPackOverflowSetting.LeaveViewsOnSheet;

        // The code below reads zones 0 and 1 by index, so the column count passed here must stay
        // at least 2 or those lookups fail.
        var layout = SheetPackLayout.CreateColumnSheetPackLayout(2);

        // create default settings
        layout.NewZonesAndSettings = SheetPackLayout.CreateDefaultZoneSettings(layout.ZonePanels);

        #region plans settings

        // Zone 0 takes plan views, anchored at the centre. Slot 0 of its pack items is
        // overwritten, so CreateDefaultZoneSettings must already have created that slot.
        var zone1Setting = layout.NewZonesAndSettings[0].zoneSettings;

        zone1Setting.ArrangeOrientation = ZoneArrangeOrientation.Columns;

        // With an empty filter list, this set adds no conditions; what the zone takes is decided
        // by the view type in the tuple.
        var fs1 = new CYROREXFilterSet()
        {
            TrueForAll = false,
            Filters = new List<CYROREXFilter>()
        };
        
        // The tuple fields are, in order: item kind, view type, an empty string, and the filter
        // set.
        zone1Setting.ZonePackItemSettings[0] = new ValueTuple<ZoneViewItemType, ViewType, string, CYROREXFilterSet>(ZoneViewItemType.Views, ViewType.Plan, "", fs1);
        zone1Setting.AnchorPoint = AnchorPoint.Center;
        #endregion

        #region enlargement

        // Zone 1 is set up the same way but holds elevation views, anchored top-left instead of
        // centred.
        var zone2Setting = layout.NewZonesAndSettings[1].zoneSettings;
        
        zone2Setting.ArrangeOrientation = ZoneArrangeOrientation.Columns;
        
        var fs2 = new CYROREXFilterSet()
        {
            TrueForAll = false,
            Filters = new List<CYROREXFilter>()
        };

        zone2Setting.ZonePackItemSettings[0] = new ValueTuple<ZoneViewItemType, ViewType, string, CYROREXFilterSet>(ZoneViewItemType.Views, ViewType.Elevation, "", fs2);
        
        zone2Setting.AnchorPoint = AnchorPoint.TopLeft;

        #endregion

        var allLayouts = new List<SheetPackLayout>
        {
            layout
        };
        
        // The one layout built here is both the only created layout and the selected one.
        // FirstOrDefault cannot return null, because the list holds exactly one entry.
        settings.AllSheetPackLayoutsCreated = allLayouts;
        settings.SelectedSheetPackLayout = allLayouts.FirstOrDefault();

        // Placement reads its input from earlier tasks rather than from the model, which ties it
        // to its place after the sheet task.
        viewsBySheets.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask, ElementSelectionOption.ElementsPreviousTask };

        return viewsBySheets;
    }



}
