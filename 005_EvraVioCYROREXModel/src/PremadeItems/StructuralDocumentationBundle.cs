/*
 * Assembles a premade bundle of six tasks that create structural plans, dimension grids and
 * columns, tag columns, create sheets and place views on those sheets. Each task is made by a
 * private factory that builds the task with its own defaults and then adjusts it for the bundle.
 * Most adjustments switch the selection source to ElementsPreviousTask. Only the plans task keeps
 * ExistingElements, so each later task depends on its position in the Tasks list.
 */
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class StructuralDocumentationBundle : CYROREXBundle
    {
        public StructuralDocumentationBundle()
        {
            Name = LanguageConverterTaskBundleNames.StructuralDocumentationBundle();
            Description = "Creates structural plans by scope box, dimensions grids and columns, tags columns, creates sheets and places views on sheets.";

            // Every entry after the first selects ElementsPreviousTask, so reordering this list
            // changes which task's elements each one receives.
            Tasks = new List<CYROREXTask>
            {
                CreateStructuralPlansTaskCreation(),
                CreateGridDimensionsTaskCreation(),
                CreateColumnDimensionsTaskCreation(),
                CreateTagColumnsTaskCreation(),
                CreateSheetsByScopeBoxTaskCreation(),
                CreatePlaceSheetsViewsTaskCreation()
            };

            // The icon comes from the Bundle action with the view object, and the bundle is placed
            // on the tab given by StructureString.
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Bundle, TaskObject.View);
            TabHost = LanguageConverter.LanguageConverter.StructureString();
        }

        /// <summary>
        /// Creates the plans task and, if its settings hold a structural plan entry, gives that
        /// entry a parameter setter.
        /// </summary>
        private static CreateStructuralPlansByScopeBoxTask CreateStructuralPlansTaskCreation()
        {
            var newTask = new CreateStructuralPlansByScopeBoxTask();

            // The pattern match skips the setter change when the task's default settings are not
            // ViewCreationSettings.
            if (newTask.Settings is ViewCreationSettings viewCreationSettings)
            {
                // FirstOrDefault changes only the first StructuralPlan entry; any further entries
                // keep their own ParameterSetter, and with none the step is skipped.
                var structuralPlanSetting =
                    viewCreationSettings.AllViewCreationSettings.FirstOrDefault(s => s.ViewType == ViewType.StructuralPlan);

                if (structuralPlanSetting != null)
                {
                    // Replaces any existing setter with a one-filter set that sets Annotation Crop
                    // to No on the views category.
                    structuralPlanSetting.ParameterSetter = new CYROREXFilterSet
                    {
                        TrueForAll = false,
                        Filters = new List<CYROREXFilter>
                        {
                            new CYROREXFilter
                            {
                                CategoryId = -2000279, // OST_Views
                                ParameterName = "Annotation Crop", // PARAM_ANNOTATION_CROP_ACTIVE
                                Input = "No"
                            }
                        }
                    };
                }
            }
            
            // The first task in the bundle draws on existing elements, since there is no task
            // before it.
            newTask.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ExistingElements };

            return newTask;
        }

        /// <summary>
        /// Grid dimensions run on the elements handed on by the plans task before it.
        /// </summary>
        private static GridDimensionsTask CreateGridDimensionsTaskCreation()
        {
            var newTask = new GridDimensionsTask();
            
            newTask.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask };

            return newTask;
        }

        /// <summary>
        /// Column dimensions take the elements from the task before them in the list.
        /// </summary>
        private static ColumnDimensionsTask CreateColumnDimensionsTaskCreation()
        {
            var newTask = new ColumnDimensionsTask();

            newTask.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask };

            return newTask;
        }

        /// <summary>
        /// Column tags take the elements from the task before them in the list.
        /// </summary>
        private static TagColumnsTask CreateTagColumnsTaskCreation()
        {
            var newTask = new TagColumnsTask();

            newTask.ElementSelectionOptions = new List<ElementSelectionOption> { ElementSelectionOption.ElementsPreviousTask };

            return newTask;
        }

        /// <summary>
        /// Creates the sheets task, sets the sheet number S100 when possible, and points every
        /// selection at the previous task.
        /// </summary>
        private static CreateSheetsByScopeBoxTask CreateSheetsByScopeBoxTaskCreation()
        {
            var newTask = new CreateSheetsByScopeBoxTask();

            // The sheet number is set only when the default settings are SheetCreationSettings;
            // otherwise the default number stays.
            if (newTask.Settings is SheetCreationSettings sheetCreationSettings)
            {
                sheetCreationSettings.SheetNumber = "S100";
            }

            // Two options are offered, both ElementsPreviousTask.
            newTask.ElementSelectionOptions = new List<ElementSelectionOption>
            {
                ElementSelectionOption.ElementsPreviousTask,
                ElementSelectionOption.ElementsPreviousTask
            };

            // Overrides whatever option each default selection list had, so every list follows the
            // previous task.
            foreach (var elementSelectionList in newTask.ElementSelectionLists)
            {
                elementSelectionList.ElementSelectionOptionSelected = ElementSelectionOption.ElementsPreviousTask;
            }

            return newTask;
        }

        /// <summary>
        /// Only the offered options change here; unlike the sheets task, the selection lists keep
        /// their default selected option.
        /// </summary>
        private static PlaceSheetsViewsBySheetTask CreatePlaceSheetsViewsTaskCreation()
        {
            var newTask = new PlaceSheetsViewsBySheetTask();

            newTask.ElementSelectionOptions = new List<ElementSelectionOption>
            {
                ElementSelectionOption.ElementsPreviousTask,
                ElementSelectionOption.ElementsPreviousTask
            };

            return newTask;
        }
    }
}
