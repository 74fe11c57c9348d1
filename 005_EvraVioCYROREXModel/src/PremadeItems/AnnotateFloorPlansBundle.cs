/*
 * Builds a bundle of two premade tasks: a dimension-views-by-category task followed by a
 * tag-views-by-category task. Each task comes from a static factory that changes only its
 * ElementSelectionOptions. The first task takes ExistingElements and the second takes
 * ElementsPreviousTask, so their order in Tasks decides which one precedes the other.
 */
using EvraVio.CYROREX.Model.Task;
using System.Collections.Generic;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class AnnotateFloorPlansBundle : CYROREXBundle
    {
        public AnnotateFloorPlansBundle()
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.AnnotateFloorPlansBundle();
            Description = "Creates all annotations for floor plans.";
            Tasks = new List<CYROREXTask>()
            {
               CreateDimensionViewsByCategoryBundleTaskCreation(),
               CreateTagViewsByCategoryBundleTaskCreation()
            };
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Bundle, TaskObject.View);
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }

        private static DimensionViewsByCategoryTask CreateDimensionViewsByCategoryBundleTaskCreation()
        {
            // The object initializer runs after the task's own constructor. This one-entry list
            // therefore replaces whatever selection options that constructor set.
            return new DimensionViewsByCategoryTask()
            {
                ElementSelectionOptions = new List<ElementSelectionOption>()
                {
                    ElementSelectionOption.ExistingElements
                }
            };
        }

        private static TagViewsByCategoryTaskTask CreateTagViewsByCategoryBundleTaskCreation()
        {
            // Same override as above, except the single entry is ElementsPreviousTask.
            return new TagViewsByCategoryTaskTask()
            {
                ElementSelectionOptions = new List<ElementSelectionOption>()
                {
                    ElementSelectionOption.ElementsPreviousTask
                }
            };
        }
    }
}
