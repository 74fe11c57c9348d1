/*
 * Builds a three-task bundle: create plan views by scope box, create sheets by scope box, then
 * place the views on sheets. Each factory constructs a task and type-checks its Settings before
 * adjusting them. It then replaces ElementSelectionOptions: ExistingElements for the first task
 * and ElementsPreviousTask entries for the later two. The display name comes from
 * LanguageConverterTaskBundleNames.ScopeBoxBundle.
 */
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using EvraVio.CYROREX.Model.Task;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class AreaPlansBundle : CYROREXBundle
    {
        public AreaPlansBundle()
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.ScopeBoxBundle();
            Description = "Creates area plans based on scope boxes, sheets and places the views on sheets";
            Tasks = new List<CYROREXTask>()
            {
               CreateAreaPlansViewBundleTaskCreation(),
               CreateSheetsByScopeBoxBundleTaskCreation(),
               PlaceViewsByCategoryBundleTaskCreation()
            };
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Bundle, TaskObject.View);
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }

        private CreateViewsByScopeBoxesTask CreateAreaPlansViewBundleTaskCreation()
        {
            var task = new CreateViewsByScopeBoxesTask();
            // When Settings is not ViewCreationSettings, the method returns null before touching
            // the selection options. That null becomes the first entry in Tasks.
            if (!(task.Settings is ViewCreationSettings viewTaskSettings))
            {
                return null;
            }

            // Only the first entry whose ViewType is Plan is switched on. If there is none, the
            // task is still returned with its view settings unchanged.
            var planSetting = viewTaskSettings.AllViewCreationSettings.FirstOrDefault(s => s.ViewType == ViewType.Plan);
            if (planSetting != null)
            {
                planSetting.MakeView = true;
            }

            task.ElementSelectionOptions = new List<ElementSelectionOption>()
            {
                ElementSelectionOption.ExistingElements
            };

            return task;
        }

        private static CreateSheetsByScopeBoxTask CreateSheetsByScopeBoxBundleTaskCreation()
        {
            var task = new CreateSheetsByScopeBoxTask();

            // Unlike the other two factories, a Settings of another type is skipped silently. The
            // task is still returned, just without the "A100" sheet number.
            if (task.Settings is SheetCreationSettings taskSettings)
            {
                taskSettings.SheetNumber = "A100";
            }

            task.ElementSelectionOptions = new List<ElementSelectionOption>()
            {
                ElementSelectionOption.ElementsPreviousTask,
                ElementSelectionOption.ElementsPreviousTask
            };

            return task;
        }

        private static PlaceSheetsViewsBySheetTask PlaceViewsByCategoryBundleTaskCreation()
        {
            var task = new PlaceSheetsViewsBySheetTask();

            // Like the view factory, returns null when Settings is not SheetPackSettings, so no
            // layout or selection options get set.
            if (!(task.Settings is SheetPackSettings taskSettings))
            {
                return null;
            }

            taskSettings.SheetPackItemSetting = SheetPackItemSetting.SingleItemPerSheet;
            taskSettings.SheetPackOverflowSetting = SheetPackOverflowSetting.LeaveViewsOnSheet;
           
            // Makes a layout with CreateColumnSheetPackLayout(1), then replaces its
            // NewZonesAndSettings with defaults generated from that layout's own ZonePanels. This
            // keeps the zone list in step with the panels.
            var layout = SheetPackLayout.CreateColumnSheetPackLayout(1);
                 
            layout.NewZonesAndSettings = SheetPackLayout.CreateDefaultZoneSettings(layout.ZonePanels);
            // Item2 of the first zone pair holds that zone's settings. The next lines expect
            // CreateDefaultZoneSettings to return at least one pair.
            var zoneSetting = layout.NewZonesAndSettings.FirstOrDefault().Item2;
            zoneSetting.ArrangeOrientation = ZoneArrangeOrientation.Rows;
            zoneSetting.AnchorPoint = AnchorPoint.Center;

            var filter = new CYROREXFilterSet()
            {
                TrueForAll = false,
                Filters = new System.Collections.Generic.List<CYROREXFilter>()
            };

            // Overwrites slot 0 of the zone's pack item settings with a tuple: Views,
            // ViewType.All, an empty string and a filter set with no filters.
            zoneSetting.ZonePackItemSettings[0] = (ZoneViewItemType.Views, ViewType.All, "", filter);

            var sheetPackLayouts = new List<SheetPackLayout>()
            {
                layout
            };
            // The selected layout is the same instance stored in AllSheetPackLayoutsCreated, which
            // is the only entry in that list.
            taskSettings.AllSheetPackLayoutsCreated = sheetPackLayouts;
            taskSettings.SelectedSheetPackLayout = sheetPackLayouts.FirstOrDefault();

            task.ElementSelectionOptions = new List<ElementSelectionOption>()
            {
                ElementSelectionOption.ElementsPreviousTask,
                ElementSelectionOption.ElementsPreviousTask
            };
            return task;
        }
    }
}
