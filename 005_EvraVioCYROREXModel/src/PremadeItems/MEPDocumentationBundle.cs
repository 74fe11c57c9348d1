/*
 * Assembles a premade MEP bundle of four tasks: mechanical plans by scope box, generic model
 * dimensions, sheets by scope box and placing views on sheets. Each task comes from a private
 * static factory that creates a new instance and replaces its ElementSelectionOptions. The first
 * task is given ExistingElements and the other three ElementsPreviousTask. The position of each
 * task in Tasks therefore ties it to the one before it.
 */
using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Task;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class MEPDocumentationBundle : CYROREXBundle
    {
        public MEPDocumentationBundle()
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.MEPDocumentationBundle();
            Description = "Creates mechanical plans by scope box, dimensions generic models, creates sheets and places views on sheets.";
            // Reordering this list changes which task precedes each of the three tasks configured
            // with ElementsPreviousTask.
            Tasks = new List<CYROREXTask>
            {
                CreateMechanicalPlansTaskCreation(),
                CreateGenericModelsDimensionsTaskCreation(),
                CreateSheetsByScopeBoxTaskCreation(),
                CreatePlaceSheetsViewsTaskCreation()
            };
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Bundle, TaskObject.View);
            TabHost = "MEP";
        }

        private static CreateMechanicalPlansByScopeBoxTask CreateMechanicalPlansTaskCreation()
        {
            var mechanicalPlansTask = new CreateMechanicalPlansByScopeBoxTask();

            mechanicalPlansTask.ElementSelectionOptions = new List<ElementSelectionOption>{
                ElementSelectionOption.ExistingElements
            };

            return mechanicalPlansTask;
        }

        private static GenericModelsDimensionsTask CreateGenericModelsDimensionsTaskCreation()
        {
            var genericModelsTask = new GenericModelsDimensionsTask();

            genericModelsTask.ElementSelectionOptions = new List<ElementSelectionOption>{
                ElementSelectionOption.ElementsPreviousTask
            };

            return genericModelsTask;
        }


        /// <summary>
        /// Besides replacing the options, this factory sets ElementsPreviousTask as the selected
        /// option on every selection list the CreateSheetsByScopeBoxTask constructor created. If
        /// that constructor created no lists, the loop does nothing.
        /// </summary>
        private static CreateSheetsByScopeBoxTask CreateSheetsByScopeBoxTaskCreation()
        {
            var createSheetsByScopeBoxTask = new CreateSheetsByScopeBoxTask();

            createSheetsByScopeBoxTask.ElementSelectionOptions = new List<ElementSelectionOption>{
                ElementSelectionOption.ElementsPreviousTask,
                ElementSelectionOption.ElementsPreviousTask
            };

            foreach (var list in createSheetsByScopeBoxTask.ElementSelectionLists)
            {
                list.ElementSelectionOptionSelected = ElementSelectionOption.ElementsPreviousTask;
            }

            return createSheetsByScopeBoxTask;
        }

        /// <summary>
        /// Only ElementSelectionOptions is replaced here. The PlaceSheetsViewsBySheetTask
        /// constructor sets no ElementSelectionLists, so there are no lists to adjust.
        /// </summary>
        private static PlaceSheetsViewsBySheetTask CreatePlaceSheetsViewsTaskCreation()
        {
            var createPlaceSheetsViewsTask = new PlaceSheetsViewsBySheetTask();

            createPlaceSheetsViewsTask.ElementSelectionOptions = new List<ElementSelectionOption>{
                ElementSelectionOption.ElementsPreviousTask,
                ElementSelectionOption.ElementsPreviousTask
            };

            return createPlaceSheetsViewsTask;
        }

    }
}
