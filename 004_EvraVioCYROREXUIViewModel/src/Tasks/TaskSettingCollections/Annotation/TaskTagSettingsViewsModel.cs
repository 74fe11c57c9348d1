/*
 * Keeps the list of tag categories chosen for a tag-creation task and converts it to and from
 * TagCreationSettings. On construction, saved TagCreationSetting records are matched by category
 * id against RevitStateViewModel.Instance.TagCategories, cloned, filled from the saved values with
 * lengths converted to display units, and collected into CategoriesSelected. When nothing is
 * saved, a single default category is seeded instead. The Add, Delete and Update methods change
 * CategoriesSelected from the UI, and GetCommandSettings turns the current list back into a new
 * TagCreationSettings through CreateTagCreationSettings.
 */
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Tags;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Utilities;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Annotation
{
    public class TaskTagSettingsViewsModel : BaseCommandSettingViewModel
    {
        /// <summary>
        /// Assigned once in the constructor and then changed only through the collection's own
        /// methods, so bindings keep the same instance.
        /// </summary>
        public ObservableCollection<TagCategoryViewModel> CategoriesSelected { get; private set; }


        public TaskTagSettingsViewsModel(TagCreationSettings settings)
        {

            // Only a null list triggers the default. An empty saved list produces an empty
            // collection with no default category.
            CategoriesSelected = settings.TagCategorySettings != null ? CreateTagCategoriesViewModelsFromSettings(settings.TagCategorySettings) : CreateDefaultCategory();

        }

        /// <summary>
        /// Looks up the shared category whose CategoryIdBeingTagged equals -2000011. It returns an
        /// empty collection when that category is not loaded, otherwise a one-item collection
        /// holding a clone.
        /// </summary>
        private ObservableCollection<TagCategoryViewModel> CreateDefaultCategory()
        {
            var vm = new ObservableCollection<TagCategoryViewModel>();
            var doorsCategory = RevitStateViewModel.Instance.TagCategories.FirstOrDefault(x => x.CategoryIdBeingTagged.Equals(-2000011));

            if (doorsCategory == null)
            {
                return vm;
            }

            // The clone is used so that changing its selected symbol does not modify the shared
            // entry in TagCategories.
            var doorsCategoryVm= doorsCategory.Clone();

            if (doorsCategoryVm.FamilySymbolsInCategory.Any())
            {
                doorsCategoryVm.FamilySymbolSelected = doorsCategoryVm.FamilySymbolsInCategory.FirstOrDefault();
            }
            vm.Add(doorsCategoryVm);
            return vm;
        }

        public void AddCategoryToLoadedTagsList(CategoryViewModel category)
        {
            // The shared category list is searched by the incoming category's ElementId, and the
            // call does nothing when there is no match.
            var categoryToBeTagged = RevitStateViewModel.Instance.TagCategories.FirstOrDefault(x => x.CategoryIdBeingTagged.Equals(category.ElementId));
            if (categoryToBeTagged == null)
            {
                DebugLogger.Log("tagCategoryViewModel == null");
                return;
            }

            if (CategoriesSelected.Contains(categoryToBeTagged))//you can only load tag families Once
            {
                DebugLogger.Log("category already stored");
                return;
            }
            var tagCategoryViewModel = categoryToBeTagged.Clone();

            // The first available tag type is preselected. With no tag types, FamilySymbolSelected
            // is left as the clone brought it.
            if (tagCategoryViewModel.FamilySymbolsInCategory.Any())
            {
                tagCategoryViewModel.FamilySymbolSelected = tagCategoryViewModel.FamilySymbolsInCategory.FirstOrDefault();
            }

            CategoriesSelected.Add(tagCategoryViewModel);
        }

        /// <summary>
        /// Removes only the first entry whose tagged category id matches. An unknown id changes
        /// nothing.
        /// </summary>
        public void DeleteTagCategory(int categoryInt)
        {

            var tagCategoryViewModel = CategoriesSelected.FirstOrDefault(x => x.CategoryIdBeingTagged.Equals(categoryInt));
            if (tagCategoryViewModel == null)
            {
                return;
            }
            CategoriesSelected.Remove(tagCategoryViewModel);
        }

        /// <summary>
        /// indexOfCategoryChanged is one-based: 1 replaces element 0, and 0 or a value past Count
        /// throws from the collection indexer. The passed object itself is stored without cloning,
        /// and its selected tag type is reset to the first one available.
        /// </summary>
        public void UpdateCategoryInLoadedTagsList(TagCategoryViewModel tagCategoryViewModel, int indexOfCategoryChanged)
        {
            DebugLogger.Log($"UpdateCategoryInLoadedTagsList {indexOfCategoryChanged}");
            DebugLogger.Log($"UpdateCategoryInLoadedTagsList {tagCategoryViewModel}");
            DebugLogger.Log("UpdateCategoryInLoadedTagsList " + tagCategoryViewModel?.CategoryName);

            DebugLogger.Log($"UpdateCategoryInLoadedTagsList {tagCategoryViewModel?.CategoryIdBeingTagged}");
            if (tagCategoryViewModel == null)
            {
                return;
            }

            if (tagCategoryViewModel.FamilySymbolsInCategory.Any())
            {
                tagCategoryViewModel.FamilySymbolSelected = tagCategoryViewModel.FamilySymbolsInCategory.FirstOrDefault();
            }

            // Replacing the item by index raises a Replace change on the collection, so bound
            // lists refresh that row.
            CategoriesSelected[indexOfCategoryChanged - 1] = tagCategoryViewModel;

        }

        /// <summary>
        /// Builds a new settings object on every call from the current contents of
        /// CategoriesSelected.
        /// </summary>
        protected override ISDWTaskSettings GetCommandSettings()
        {
            var tagCreationSetting = new TagCreationSettings
            {
                TagCategorySettings = CreateTagCreationSettings(CategoriesSelected)
            };

            return tagCreationSetting;
        }

        /// <summary>
        /// Produces one TagCreationSetting per non-null entry, in list order. A category with no
        /// selected tag type passes a null symbol id.
        /// </summary>
        public List<TagCreationSetting> CreateTagCreationSettings(ObservableCollection<TagCategoryViewModel> categoriesSelected)
        {
            if (categoriesSelected == null)
            {
                return new List<TagCreationSetting>();
            }
            var tagCreationSettings = new List<TagCreationSetting>();

            foreach (var tagCategoryViewModel in categoriesSelected)
            {

                if (tagCategoryViewModel != null)
                {
                    tagCreationSettings.Add(new TagCreationSetting(tagCategoryViewModel.CategoryIdBeingTagged,
                                                                             tagCategoryViewModel.FamilySymbolSelected?.UniqueId,
                                                                             tagCategoryViewModel.Leader,
                                                                             tagCategoryViewModel.UseAnnotationCollision,
                                                                             tagCategoryViewModel.Offset,
                                                                             tagCategoryViewModel.MaxOffsetFromElement,
                                                                             tagCategoryViewModel.TagEndCondition,
                                                                             tagCategoryViewModel.TagOrientation,
                                                                             tagCategoryViewModel.UseCustomElbowCondition,
                                                                             tagCategoryViewModel.ElbowOrientation,
                                                                             tagCategoryViewModel.ElbowOffset,
                                                                             tagCategoryViewModel.TagGroupingStrategy,
                                                                             tagCategoryViewModel.GroupProximity,
                                                                             tagCategoryViewModel.HorizontalOffset,
                                                                             tagCategoryViewModel.VerticalOffset));
                }
            }

            return tagCreationSettings;
        }

        /// <summary>
        /// Only the exact string "Vertical" gives Vertical. Any other text, including null or
        /// "vertical", gives Horizontal.
        /// </summary>
        public TagOrientation GetTagOrientationSelected(string tagOrientation)
        {
            return tagOrientation == "Vertical" ? TagOrientation.Vertical : TagOrientation.Horizontal;
        }

        /// <summary>
        /// Only the exact string "AttachedEnd" gives AttachedEnd, and everything else, including
        /// null, gives FreeEnd.
        /// </summary>
        public TagLeaderCondition GetTagConditionSelected(string tagCondition)
        {
            return tagCondition == "AttachedEnd" ? TagLeaderCondition.AttachedEnd : TagLeaderCondition.FreeEnd;
        }

        /// <summary>
        /// Saved records that are null, or whose category is not loaded in TagCategories, are
        /// skipped. The rest are restored in saved order, and the same category may appear more
        /// than once.
        /// </summary>
        private ObservableCollection<TagCategoryViewModel> CreateTagCategoriesViewModelsFromSettings(List<TagCreationSetting> tagCreationSettings)
        {
            var vm = new ObservableCollection<TagCategoryViewModel>();

            if (tagCreationSettings == null)
            {
                return vm;
            }

            var vms = RevitStateViewModel.Instance.TagCategories.ToList();

            foreach (var tagCreationSetting in tagCreationSettings)
            {
                if (tagCreationSetting == null)
                {
                    continue;
                }
                var tagCategoryViewModel = vms.FirstOrDefault(t => t.CategoryIdBeingTagged.Equals(tagCreationSetting.CategoryId));


                if (tagCategoryViewModel == null)
                {
                    continue;
                }

                tagCategoryViewModel = tagCategoryViewModel.Clone();

                // When an entry with the same category name was already restored, a new
                // TagCategoryViewModel is built with freshly created ElementViewModel copies of
                // each tag type, instead of using the clone.
                if (vm.Any(x => x.CategoryName.Equals(tagCategoryViewModel.CategoryName)))
                {
                    var elementsInCategoryVms = new ObservableCollection<ElementViewModel>();
                    foreach (var element in tagCategoryViewModel.FamilySymbolsInCategory)
                    {
                        elementsInCategoryVms.Add(new ElementViewModel("", element.ElementId, element.UniqueId, element.ElementName, isParameter: false));
                    }

                    tagCategoryViewModel = new TagCategoryViewModel(tagCategoryViewModel.ElementId, tagCategoryViewModel.CategoryName, tagCategoryViewModel.CategoryIdBeingTagged, elementsInCategoryVms);

                }

                // The saved tag type is matched by UniqueId, falling back to the first type. It
                // ends up null only when the category has no tag types.
                var selectedFamilySymbol = tagCategoryViewModel.FamilySymbolsInCategory.FirstOrDefault(x => x.UniqueId.Equals(tagCreationSetting.TagSymbolSelected));

                tagCategoryViewModel.FamilySymbolSelected = selectedFamilySymbol ?? tagCategoryViewModel.FamilySymbolsInCategory.FirstOrDefault();
                // Only a value of true gives true. Anything else, including null if the saved
                // property is nullable, gives false.
                tagCategoryViewModel.Leader = tagCreationSetting.TagLeaderSelected is true ? true : false;
                // Saved lengths are converted to display units using the project unit in
                // CYROREXState.Instance.RevitCYROREXUnit.
                tagCategoryViewModel.Offset = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, tagCreationSetting.OffsetFromTag);
                tagCategoryViewModel.UseAnnotationCollision = tagCreationSetting.AutoCollisionSelected is true ? true : false;
                tagCategoryViewModel.MaxOffsetFromElement = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, tagCreationSetting.MaxOffsetFromElement);
                // The saved numbers are cast directly to the enums, so each must equal the
                // underlying value of the intended member.
                tagCategoryViewModel.TagEndCondition = (TagLeaderCondition)tagCreationSetting.TagEndCondition;
                tagCategoryViewModel.TagOrientation = (TagOrientation)tagCreationSetting.TagOrientation;
                tagCategoryViewModel.UseCustomElbowCondition = tagCreationSetting.UseCustomElbowCondition is true ? true : false;
                tagCategoryViewModel.ElbowOrientation = (TagElbowOrientationEnum)tagCreationSetting.ElbowOrientation;
                // A saved elbow offset of 0 is treated as unset and replaced by 1 converted to
                // display units. A saved 2.5 is converted as 2.5.
                tagCategoryViewModel.ElbowOffset = tagCreationSetting.ElbowOffset == 0 ? UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 1) : UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, tagCreationSetting.ElbowOffset);
                tagCategoryViewModel.TagGroupingStrategy = (TagGroupingStrategy)tagCreationSetting.GroupingStrategy;
                tagCategoryViewModel.GroupProximity = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, tagCreationSetting.GroupingProximity);
                tagCategoryViewModel.HorizontalOffset = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit,  tagCreationSetting.HorizontalOffset);
                tagCategoryViewModel.VerticalOffset = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit,  tagCreationSetting.VerticalOffset);
                vm.Add(tagCategoryViewModel);



            }

            return vm;

        }
    }
}
