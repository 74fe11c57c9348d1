/*
 * Builds a bundle that creates views per assembly, creates sheets per assembly and places views on
 * sheets, in that order. Only the view task's settings are changed: eleven view types are switched
 * on in its ViewCreationSettings. The sheet and placement tasks keep their default settings. All
 * three factories replace ElementSelectionOptions: ExistingElements for the first task and
 * ElementsPreviousTask for the later two.
 */
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Task;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class AssemblyDocumentationBundle : CYROREXBundle
    {
        public AssemblyDocumentationBundle()
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.AssemblyDocumentationBundle();
            Description = "Creates views by assembly, creates sheets by assembly and places views on sheets.";
            Tasks = new List<CYROREXTask>()
            {
               CreateViewsByAssemblyTaskCreation(),
               CreateSheetsByAssemblyTaskCreation(),
               CreatePlaceSheetsViewsTaskCreation()
            };
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Bundle, TaskObject.View);
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
        private static CreateViewsByAssemblyTask CreateViewsByAssemblyTaskCreation()
        {
            var task = new CreateViewsByAssemblyTask();

            if (task.Settings is ViewCreationSettings viewTaskSettings)
            {
                // For each listed view type, the first matching entry in AllViewCreationSettings
                // gets MakeView set. Types with no entry are skipped without error. If Settings is
                // not ViewCreationSettings, no type is switched on, but the task is still
                // returned.
                foreach (var viewType in new[]
                {
                    ViewType.ThreeD,
                    ViewType.ElevationTop,
                    ViewType.ElevationBottom,
                    ViewType.ElevationLeft,
                    ViewType.ElevationRight,
                    ViewType.ElevationFront,
                    ViewType.ElevationBack,
                    ViewType.SectionA,
                    ViewType.SectionB,
                    ViewType.PartList,
                    ViewType.MaterialTakeOff
                })
                {
                    var planSetting = viewTaskSettings.AllViewCreationSettings.FirstOrDefault(s => s.ViewType == viewType);
                    if (planSetting != null)
                    {
                        planSetting.MakeView = true;
                    }
                }
            }

            task.ElementSelectionOptions = new List<ElementSelectionOption>()
            {
                ElementSelectionOption.ExistingElements
            };

            return task;
        }

        private static CreateSheetsByAssemblyTask CreateSheetsByAssemblyTaskCreation()
        {
            var task = new CreateSheetsByAssemblyTask();
            // Assigned after construction, this single-entry list replaces any selection options
            // the task's constructor put in place.
            task.ElementSelectionOptions = new List<ElementSelectionOption>()
            {
                ElementSelectionOption.ElementsPreviousTask
            };
            return task;
        }

        private static PlaceSheetsViewsBySheetTask CreatePlaceSheetsViewsTaskCreation()
        {
            var task = new PlaceSheetsViewsBySheetTask();
            // The placement task gets two ElementsPreviousTask entries and keeps its default sheet
            // pack settings.
            task.ElementSelectionOptions = new List<ElementSelectionOption>()
            {
                ElementSelectionOption.ElementsPreviousTask,
                ElementSelectionOption.ElementsPreviousTask
            };
            return task;
        }

    }
}
