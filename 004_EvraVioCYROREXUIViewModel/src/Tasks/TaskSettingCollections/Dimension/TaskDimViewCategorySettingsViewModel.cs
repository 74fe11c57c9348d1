/*
 * Converts between a saved dimension-by-category settings object and an editable list of
 * standalone category and group view models. The constructor rebuilds that list from the saved
 * settings, or seeds a single walls category when the saved list is null. GetCommandSettings walks
 * the list the other way, turning each standalone category, and each member of each group, into a
 * setting object. The public add, delete and update methods edit
 * SelectedDimensionCategoryOrGroupSettings in place. Every category view model created here
 * receives UpdateComposerDimensionOptions as a callback, which routes option changes to the group
 * that holds that category.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Enums;
using System.Text.RegularExpressions;
using EvraVio.CYROREX.Model.Dimensions;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.UI.ViewModel.State;
using EvraVio.CYROREX.UI.ViewModel.Helpers;
using EvraVio.CYROREX.UI.ViewModel.Selection;
using EvraVio.CYROREX.Model.Utilities;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Dimension
{
    /// <summary>
    /// Holds one mixed list in which each entry is either a single dimension category or a named
    /// group of categories, and maps it to and from DimensionViewByCategorySettings.
    /// </summary>
    public class TaskDimViewCategorySettingsViewModel : BaseCommandSettingViewModel
    {
        /// <summary>
        /// Mixed list of DimensionCategoryViewModel and GroupDimensionCategoryViewModel entries. It
        /// is assigned once in the constructor and never replaced, so bindings to it stay valid
        /// while the methods below add, remove or replace items.
        /// </summary>
        public ObservableCollection<BaseDimensionCategoryViewModel> SelectedDimensionCategoryOrGroupSettings { get; private set; }
        /// <summary>
        /// The constructor does not read the saved selection mode into this property. It therefore
        /// holds whatever a caller assigns, or the enum's default value, and GetCommandSettings
        /// copies it out as is.
        /// </summary>
        public SelectionModeEnum SelectionModeSelected { get; set; }

        public TaskDimViewCategorySettingsViewModel(DimensionViewByCategorySettings settings)
        {
            // A null saved list falls back to the default walls category. An empty but non-null
            // list goes through the loader and yields an empty collection, not the default.
            SelectedDimensionCategoryOrGroupSettings = settings.DimensionCategoryOrGroupSettings != null
                ? SetCategoriesSelectedBasedOnSettings(settings.DimensionCategoryOrGroupSettings)
                : CreateDefaultCategory();
        }

        /// <summary>
        /// Rebuilds view models in the saved order, dispatching on the runtime type of each
        /// setting. Entries of any other subtype match neither branch and are dropped.
        /// </summary>
        private ObservableCollection<BaseDimensionCategoryViewModel> SetCategoriesSelectedBasedOnSettings(List<BaseDimensionCategorySetting> dimensionCategorySettings)
        {
            DebugLogger.Log($"SetCategoriesSelectedBasedOnSettings");
            DebugLogger.Log($"SetCategoriesSelectedBasedOnSettings {dimensionCategorySettings.Count}");


            ObservableCollection<BaseDimensionCategoryViewModel> selectedCategories = new ObservableCollection<BaseDimensionCategoryViewModel>();

            foreach (var dimensionCategorySetting in dimensionCategorySettings)
            {
                DebugLogger.Log($"SetCategoriesSelectedBasedOnSettings -| {dimensionCategorySetting}");
                if (dimensionCategorySetting is DimensionCategorySetting dimCategorySetting)
                {
                    // SupportedCategoriesIntegers pairs a display name (Item1) with a category id
                    // (Item2). FirstOrDefault returns the default tuple when no pair has this id,
                    // which the next check treats as "unsupported".
                    var category = CYROREXDimensions.SupportedCategoriesIntegers.FirstOrDefault(c => c.Item2.Equals(dimCategorySetting.CategoryId));
                    // Settings whose category id is not in the supported table are skipped, so an
                    // unknown or stale id disappears from the list the next time it is saved.
                    if (category == default)
                    {
                        DebugLogger.Log($"SetCategoriesSelectedBasedOnSettings - category == default");
                        continue;
                    }

                    // Duplicate check runs only against standalone categories already added, so
                    // the first saved entry for an id wins. A category that also sits inside a
                    // group does not count as a duplicate here.
                    if (selectedCategories.OfType<DimensionCategoryViewModel>().Select(c => c.CategoryElementId).Contains(category.Item2))
                    {
                        DebugLogger.Log("SetCategoriesSelectedBasedOnSettings - already added");
                        continue;
                    }

                    // The display name comes from the supported table rather than from the saved
                    // setting, while every other value is copied from the saved setting.
                    var categoryToShow = new DimensionCategoryViewModel(
                            category.Item1,
                            category.Item2,
                            dimCategorySetting.ReferencesSelectedIndexes,
                            dimCategorySetting.DimStringTieConditionSelected,
                            dimCategorySetting.WallLocationReferenceSelected,
                            dimCategorySetting.DimensionWallOptionsSelected,
                            dimCategorySetting.GroupedDimensionOption,
                            dimCategorySetting.DimensionOptions,
                            dimCategorySetting.GroupedProximityDistance,
                            dimCategorySetting.GroupedDirectionToleranceDistance,
                            dimCategorySetting.DimensionOffset,
                            dimCategorySetting.AutoCollisionSelected,
                            dimCategorySetting.ReuseExistingDimensions,
                            dimCategorySetting.AutoRemoveZeroValues,
                            dimCategorySetting.DimStyleTypeId,
                            dimCategorySetting.DatumGridStringLabelsSelected,
                            dimCategorySetting.UseCustomDatumGrids,
                            dimCategorySetting.GroupDimensionsChecked,
                            UpdateComposerDimensionOptions,
                            dimCategorySetting.CustomReferencePlaneNames
                        )
                    {
                        DimensionReferenceTypeSelected = dimCategorySetting.DimensionReferenceTypeSelected
                    };

                    DebugLogger.Log($"SetCategoriesSelectedBasedOnSettings - added 2 ");
                    // Added in the order read, so the on-screen order matches the saved order
                    // minus skipped entries.
                    selectedCategories.Add(categoryToShow);

                }
                else if (dimensionCategorySetting is GroupDimensionCategorySetting groupCategorySetting)
                {
                    // Groups are keyed by name, and a later group with a name already loaded is
                    // skipped entirely, members included.
                    if (selectedCategories.OfType<GroupDimensionCategoryViewModel>().Select(c => c.GroupName).Contains(groupCategorySetting.GroupName))
                    {
                        DebugLogger.Log("SetCategoriesSelectedBasedOnSettings - group already added");
                        continue;
                    }

                    // A saved OffsetBetweenLayers of 0 is replaced by 3 before conversion. So an
                    // unset offset and an explicit zero both load as the converted value of 3,
                    // while any non-zero value such as 5 is converted as is.
                    GroupDimensionCategoryViewModel groupDimensionCategoryViewModel = new GroupDimensionCategoryViewModel(groupCategorySetting.GroupName)
                    {
                        CombineStrategy = groupCategorySetting.CombineStrategy,
                        GlobalDimensionGroupOption = groupCategorySetting.GlobalDimensionGroupOption,
                        OffsetBetweenLayers = groupCategorySetting.OffsetBetweenLayers == 0 ? UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 3) : UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, groupCategorySetting.OffsetBetweenLayers),
                    };

                    // Set sorted options from settings
                    if (groupCategorySetting.OrderOfDimensionOptions != null && groupCategorySetting.OrderOfDimensionOptions.Any() && groupCategorySetting.CombineStrategy == DimensionGroupingStrategy.Composer)
                    {
                        // The saved composer order is restored only for Composer groups with a
                        // non-empty list. Each wrapper keeps its saved position, and its callback
                        // points at this group's AllDimensionOptionsChangedInvoke so that edits
                        // notify the owning group.
                        groupDimensionCategoryViewModel.ComposerDimensionOptions = groupCategorySetting.OrderOfDimensionOptions.Select(
                                orderItem => new SortableDimensionOptionWrapperViewModel(
                                    orderItem.category,
                                    orderItem.dimensionOption,
                                    false,
                                    () => groupDimensionCategoryViewModel.AllDimensionOptionsChangedInvoke(),
                                    true
                                )
                            ).ToList();
                    }



                    DebugLogger.Log($"DimensionCategorySetting {groupCategorySetting.DimensionCategorySettingsInsideGroup.Count()}");
                    // Member categories are filtered in the same way as standalone ones:
                    // unsupported ids are skipped, and a repeated id within the same group keeps
                    // only its first occurrence.
                    foreach (var categorySetting in groupCategorySetting.DimensionCategorySettingsInsideGroup)
                    {
                        DebugLogger.Log($"DimensionCategorySetting categorySetting in groupCategorySetting.DimensionCategorySettings) called");
                        var category = CYROREXDimensions.SupportedCategoriesIntegers.FirstOrDefault(c => c.Item2.Equals(categorySetting.CategoryId));
                        if (category == default)
                        {
                            DebugLogger.Log($"SetCategoriesSelectedBasedOnSettings - category1 == default");
                            continue;
                        }
                        if (groupDimensionCategoryViewModel.DimensionCategories.Any(dc => dc.CategoryElementId == category.Item2))
                        {
                            DebugLogger.Log("SetCategoriesSelectedBasedOnSettings - category " + category.Item1 + " already exists in group");
                            continue;
                        }
                        // Unlike standalone entries, grouped members receive null for the
                        // wall-options argument and a trailing true. The initializer then replaces
                        // CustomReferencePlaneNames with a fresh list, or an empty one when the
                        // saved value is null, so the view model does not hold the setting's own
                        // list.
                        groupDimensionCategoryViewModel.AddDimensionCategory(new DimensionCategoryViewModel(
                                category.Item1,
                                category.Item2,
                                categorySetting.ReferencesSelectedIndexes,
                                categorySetting.DimStringTieConditionSelected,
                                categorySetting.WallLocationReferenceSelected,
                                null,
                                categorySetting.GroupedDimensionOption,
                                categorySetting.DimensionOptions,
                                categorySetting.GroupedProximityDistance,
                                categorySetting.GroupedDirectionToleranceDistance,
                                categorySetting.DimensionOffset,
                                categorySetting.AutoCollisionSelected,
                                categorySetting.ReuseExistingDimensions,
                                categorySetting.AutoRemoveZeroValues,
                                categorySetting.DimStyleTypeId,
                                categorySetting.DatumGridStringLabelsSelected,
                                categorySetting.UseCustomDatumGrids,
                                categorySetting.GroupDimensionsChecked,
                                UpdateComposerDimensionOptions,
                                categorySetting.CustomReferencePlaneNames,
                                true
                            )
                            {
                                CustomReferencePlaneNames = categorySetting.CustomReferencePlaneNames != null ? new List<string>(categorySetting.CustomReferencePlaneNames) : new List<string>(),
                                DimensionReferenceTypeSelected = categorySetting.DimensionReferenceTypeSelected

                            }, false, -1);
                    }

                    DebugLogger.Log($"DimensionCategorySetting groupDimensionCategoryViewModel.DimensionCategories {groupDimensionCategoryViewModel.DimensionCategories.Count()}");
                    // The group is appended even if every member was skipped, so a group can load
                    // with no categories.
                    selectedCategories.Add(groupDimensionCategoryViewModel);
                }

            }

            return selectedCategories;
        }

        /// <summary>
        /// Builds the fallback list used when no saved categories exist: one walls category using
        /// the centerline reference, most-occurrences tie condition, plan centerline, proximity
        /// grouping and the Along option.
        /// </summary>
        private ObservableCollection<BaseDimensionCategoryViewModel> CreateDefaultCategory()
        {
            DebugLogger.Log("CreateDefaultCategory");
            ObservableCollection<BaseDimensionCategoryViewModel> selectedCategories = new ObservableCollection<BaseDimensionCategoryViewModel>();
            // Prefers the category name already known to RevitStateViewModel, and falls back to
            // the localized walls string when that list holds no walls entry.
            var defaultCategoryElement = RevitStateViewModel.Instance.Categories.FirstOrDefault(x => x.ElementId.Equals((int)CYROREXBuiltInCategory.OST_Walls));
            string defaultName = defaultCategoryElement == null ? LanguageConverter.WallString() : defaultCategoryElement.ElementName;
            selectedCategories.Add(new DimensionCategoryViewModel(
                defaultName,
                (int)CYROREXBuiltInCategory.OST_Walls,
                new List<int> { (int)CYROREXDimCategoryReferences.Wall_Centerline_Reference },
                DimStringTieCondition.MostOccurrences,
                WallLocationReference.PlanCenterline,
                null,
                DimensionGroupOption.GroupByProximity,
                new List<DimensionOption> { DimensionOption.Along },
                1, 1, 1, false, false, true, null, new List<string>(), false, false, UpdateComposerDimensionOptions, new List<string>()
                ));
            return selectedCategories;
        }

        /// <summary>
        /// Produces a new settings object from the current list on each call. Nothing is cached, so
        /// later edits show up the next time this is called.
        /// </summary>
        protected override ISDWTaskSettings GetCommandSettings()
        {

            return new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = SaveDimensionCategoryViewModels(),
                SelectionMode = this.SelectionModeSelected
            };
        }

        /// <summary>
        /// Serializes standalone categories directly and expands each group into its member
        /// settings. The output order follows SelectedDimensionCategoryOrGroupSettings.
        /// </summary>
        private List<BaseDimensionCategorySetting> SaveDimensionCategoryViewModels()
        {
            List<BaseDimensionCategorySetting> categories = new List<BaseDimensionCategorySetting>();

            DebugLogger.Log($"SaveDimensionCategoryViewModels {SelectedDimensionCategoryOrGroupSettings?.Count}");
            DebugLogger.Log($"SaveDimensionCategoryViewModels {SelectedDimensionCategoryOrGroupSettings?.OfType<GroupDimensionCategoryViewModel>()?.Count()}");

            foreach (BaseDimensionCategoryViewModel dimOrGroup in SelectedDimensionCategoryOrGroupSettings)
            {
                if (dimOrGroup is DimensionCategoryViewModel dimCategory)
                {
                    categories.Add(SaveIndividualDimensionCategorySettings(dimCategory));
                }
                else if (dimOrGroup is GroupDimensionCategoryViewModel groupDimCategory)
                {
                    List<DimensionCategorySetting> dimCategories = new List<DimensionCategorySetting>();
                    foreach (var dimCategoryInGroup in groupDimCategory.DimensionCategories)
                    {
                        // A Layers group forces SeparateGroups on every member. Any other strategy
                        // stamps the group's GlobalDimensionGroupOption onto every member,
                        // overriding each member's own grouping choice.
                        var individualSetting = SaveIndividualDimensionCategorySettings(dimCategoryInGroup, groupDimCategory.CombineStrategy != DimensionGroupingStrategy.Layers ? groupDimCategory.GlobalDimensionGroupOption : DimensionGroupOption.SeparateGroups);
                        // Grouped members are always saved with direction tolerance 10 and
                        // proximity 25, whatever the member view model holds; standalone
                        // categories keep their own values.
                        individualSetting.GroupedDirectionToleranceDistance = 10;
                        individualSetting.GroupedProximityDistance = 25;
                        dimCategories.Add(individualSetting);
                    }
                    // Composer order is saved as (category id, option) pairs for every strategy,
                    // but the loader restores it only for Composer groups.
                    categories.Add(new GroupDimensionCategorySetting(groupDimCategory.GroupName, dimCategories, groupDimCategory.CombineStrategy, groupDimCategory.GlobalDimensionGroupOption, groupDimCategory.ComposerDimensionOptions.Select(x => (x.CategoryInt, x.DimensionOption)).ToList(), groupDimCategory.OffsetBetweenLayers));
                }
            }
            return categories;
        }

        /// <summary>
        /// Static, so it reads only the given view model and never this instance's list. When
        /// globalGroupOption is supplied, it replaces the category's own grouping option.
        /// </summary>
        public static DimensionCategorySetting SaveIndividualDimensionCategorySettings(DimensionCategoryViewModel dimCategoryViewModel, DimensionGroupOption? globalGroupOption = null)
        {
            List<int> selectedIntReferences = new List<int>();

            // Doors and windows translate the single selected reference into a fixed set of
            // references. A selection other than the framing centerline is saved as centerline
            // plus face, and a centerline selection is saved as side alone.
            if (dimCategoryViewModel.CategoryElementId.Equals((int)CYROREXBuiltInCategory.OST_Doors) || dimCategoryViewModel.CategoryElementId.Equals((int)CYROREXBuiltInCategory.OST_Windows))
            {
                if (!dimCategoryViewModel.ReferenceSelected.ReferenceEnum.Equals((int)CYROREXDimCategoryReferences.Framing_Element_Centerline_Reference))
                {
                    selectedIntReferences = new List<int> { (int)CYROREXDimCategoryReferences.Framing_Element_Centerline_Reference, (int)CYROREXDimCategoryReferences.Framing_Element_Face_Reference };
                }
                else
                {
                    selectedIntReferences = new List<int>() { (int)CYROREXDimCategoryReferences.Framing_Element_Side_Reference };
                }

            }
            else
            {
                // Handling for Columns and everything else
                selectedIntReferences = dimCategoryViewModel.MultipleReferenceSelectionAllow ?
                    dimCategoryViewModel.SelectedReferences.Select(r => r.ReferenceEnum).ToList() :
                    new List<int> { dimCategoryViewModel.ReferenceSelected.ReferenceEnum };
            }

            // Casting the nullable to int uses its value, so a group-supplied option takes
            // precedence. For example, a Layers group passes SeparateGroups even if the member
            // shows proximity grouping.
            int groupingOption = globalGroupOption != null ? (int)globalGroupOption : (int)dimCategoryViewModel.SelectedGroupedDimensionOption;
            int categoryInt = dimCategoryViewModel.CategoryElementId;
            List<int> references = selectedIntReferences;
            int dimStringTieCondition = (int)dimCategoryViewModel.DimStringTieCondition;
            int wallLocationReference = (int)dimCategoryViewModel.WallLocationReferenceSelected;
            int groupedDimensionOption = groupingOption;
            // Walls, grids and levels derive their options from AllDimensionOptions entries
            // flagged IsSelected. Other categories copy SelectedDimensionOptions, and this stays
            // null when that collection is null.
            List<DimensionOption> dimensionOptions = dimCategoryViewModel.CategoryElementId == (int)CYROREXBuiltInCategory.OST_Walls || dimCategoryViewModel.CategoryElementId == (int)CYROREXBuiltInCategory.OST_Grids || dimCategoryViewModel.CategoryElementId == (int)CYROREXBuiltInCategory.OST_Levels ? dimCategoryViewModel.AllDimensionOptions.Where(x => x.IsSelected).Select(e => e.DimensionOption).ToList() : dimCategoryViewModel.SelectedDimensionOptions?.ToList();
            double groupedProximityDistance = dimCategoryViewModel.GroupedProximityDistance;
            double groupedDirectionToleranceDistance = dimCategoryViewModel.GroupedDirectionToleranceDistance;
            double dimensionOffset = dimCategoryViewModel.Offset;
            // Null when no dimension style type is chosen, which leaves the style id unset in the
            // saved setting.
            string dimStyleTypeId = dimCategoryViewModel.DimStyleType?.UniqueId;
            bool autoCollisionSelected = dimCategoryViewModel.UseAnnotationCollision ? true : false;
            bool reuseExistingDimensions = dimCategoryViewModel.ReuseExistingDimensions ? true : false;
            bool autoRemoveZeroValues = dimCategoryViewModel.AutoRemoveZeroValues ? true : false;
            bool groupDimensionsChecked = dimCategoryViewModel.GroupDimensionsChecked ? true : false;
            List<string> datumGridStringLabels;
            // A null label collection is saved as an empty list; otherwise only each label's
            // ElementName is kept.
            if (dimCategoryViewModel.DatumGridStringLabels != null)
            {
                var localDatumGridStringLabels = dimCategoryViewModel.DatumGridStringLabels;
                datumGridStringLabels = localDatumGridStringLabels != null ? localDatumGridStringLabels.Select(x => x.ElementName).ToList() : null;
            }
            else
            {
                datumGridStringLabels = new List<string>();
            }

            bool useCustomDatumGrids = dimCategoryViewModel.UseCustomDatumGrids ? true : false;
            // Copied into a new list so the saved setting does not share the view model's list
            // instance.
            List<string> customReferencePlaneNames = dimCategoryViewModel.CustomReferencePlaneNames != null ? new List<string>(dimCategoryViewModel.CustomReferencePlaneNames) : new List<string>();
            return new DimensionCategorySetting(
                categoryInt,
                references,
                (DimStringTieCondition)dimStringTieCondition,
                (WallLocationReference)wallLocationReference,
                (DimensionGroupOption)groupedDimensionOption,
                dimensionOptions,
                groupedProximityDistance,
                groupedDirectionToleranceDistance,
                dimensionOffset,
                dimStyleTypeId,
                autoCollisionSelected,
                reuseExistingDimensions,
                autoRemoveZeroValues,
                groupDimensionsChecked,
                datumGridStringLabels,
                useCustomDatumGrids,
                customReferencePlaneNames)
            {
                DimensionReferenceTypeSelected = dimCategoryViewModel.DimensionReferenceTypeSelected
            };


        }

        /// <summary>
        /// Adds a standalone category with neutral defaults: null references, no grouping, no
        /// dimension options and a trailing false. The call does nothing if a standalone entry with
        /// the same id already exists.
        /// </summary>
        public void AddCategoryToSelectedDimensionCategories(string categoryName, int categoryId)
        {
            if (SelectedDimensionCategoryOrGroupSettings.OfType<DimensionCategoryViewModel>().Select(c => c.CategoryElementId).Contains(categoryId))
            {
                DebugLogger.Log("Contains list");
                return;
            }
            SelectedDimensionCategoryOrGroupSettings.Add(
                new DimensionCategoryViewModel(
                    categoryName,
                    categoryId,
                    null,
                    DimStringTieCondition.MostOccurrences,
                    WallLocationReference.PlanCenterline,
                    null,
                    DimensionGroupOption.None,
                    new List<DimensionOption>(),
                    1,
                    1,
                    1,
                    false,
                    true,
                    true,
                    null,
                    new List<string>(),
                    false,
                    false,
                    UpdateComposerDimensionOptions,
                    new List<string>(),
                    false)
            );
        }

        /// <summary>
        /// Adds a fresh, collapsed member to the group whose name matches groupList.GroupName. When
        /// no such group exists, it creates that group, adds the member through
        /// AddDimensionCategory with true and -1, and appends the group at the end of the list.
        /// </summary>
        public void AddCategoryToSettingsInDimensionGroup(GroupElementViewModelSelectionList groupList, string categoryName, int categoryId, int indexToInsert = -1)
        {
            var singleDimCategoryViewModel = new DimensionCategoryViewModel(
                categoryName,
                categoryId,
                null,
                DimStringTieCondition.MostOccurrences,
                WallLocationReference.PlanCenterline,
                null,
                DimensionGroupOption.None,
                new List<DimensionOption>(),
                1,
                1,
                1,
                false,
                true,
                true,
                null,
                new List<string>(),
                false,
                false,
                UpdateComposerDimensionOptions,
                new List<string>(),
                true);
            singleDimCategoryViewModel.IsExpanded = false;

            // When the list holds no groups at all, groupFound stays null and the branch below
            // creates a new group.
            var existsGroup = SelectedDimensionCategoryOrGroupSettings.OfType<GroupDimensionCategoryViewModel>().Any();

            GroupDimensionCategoryViewModel groupFound = null;

            if (existsGroup)
            {
                groupFound = SelectedDimensionCategoryOrGroupSettings.OfType<GroupDimensionCategoryViewModel>().FirstOrDefault(x => x.GroupName.Equals(groupList.GroupName));

            }

            if (groupFound != null)
            {
                // indexToInsert is passed through unchanged; its default of -1 is forwarded as is.
                groupFound.AddDimensionCategory(singleDimCategoryViewModel, false, indexToInsert);
            }
            else
            {
                var groupDimensionCategoryViewModel = new GroupDimensionCategoryViewModel(groupList.GroupName);
                groupDimensionCategoryViewModel.AddDimensionCategory(singleDimCategoryViewModel, true, -1);
                SelectedDimensionCategoryOrGroupSettings.Add(groupDimensionCategoryViewModel);
            }
        }



        /// <summary>
        /// Looks only at standalone entries, so a category with this id inside a group is left in
        /// place. An unknown id is a silent no-op.
        /// </summary>
        public void DeleteDimensionCategory(int categoryInt)
        {
            DimensionCategoryViewModel dimCategoryToErase = SelectedDimensionCategoryOrGroupSettings.OfType<DimensionCategoryViewModel>().FirstOrDefault(x => x.CategoryElementId.Equals(categoryInt));
            if (dimCategoryToErase == null) { return; }
            SelectedDimensionCategoryOrGroupSettings.Remove(dimCategoryToErase);
        }

        /// <summary>
        /// Removes only the first group with this name; a missing name returns without change.
        /// </summary>
        public void DeleteDimensionCategoryGroup(string groupName)
        {
            GroupDimensionCategoryViewModel groupToDelete = SelectedDimensionCategoryOrGroupSettings.OfType<GroupDimensionCategoryViewModel>().FirstOrDefault(x => x.GroupName.Equals(groupName));
            if (groupToDelete == null) { return; }
            SelectedDimensionCategoryOrGroupSettings.Remove(groupToDelete);

        }

        /// <summary>
        /// Removal order matters. The member is dropped first, then its entries leave the composer
        /// order, and only then is the group notified, so listeners see the group already without
        /// that category.
        /// </summary>
        public void DeleteDimensionCategoryInsideGroup(string groupName, int categoryInt)
        {
            var groupToDeleteCategoryFrom = SelectedDimensionCategoryOrGroupSettings
                .OfType<GroupDimensionCategoryViewModel>()
                .FirstOrDefault(x => x.GroupName.Equals(groupName));

            if (groupToDeleteCategoryFrom == null)
            {
                DebugLogger.Log("Group not found in the selected dimension categories.");
                return;
            }

            var localDimCategoryToErase = groupToDeleteCategoryFrom.DimensionCategories.FirstOrDefault(x => x.CategoryElementId.Equals(categoryInt));
            if (localDimCategoryToErase == null)
            {
                DebugLogger.Log("Category inside group not found");
                return;
            }
            groupToDeleteCategoryFrom.DimensionCategories.Remove(localDimCategoryToErase);

            //Remove from ComposerOptions
            groupToDeleteCategoryFrom.ComposerDimensionOptions.RemoveAll(x => x.CategoryInt == localDimCategoryToErase.CategoryElementId);
            groupToDeleteCategoryFrom.AllDimensionOptionsChangedInvoke();
        }

        /// <summary>
        /// Replaces the entry at a 1-based position with a fresh default standalone category,
        /// discarding the previous entry's settings. For example, index 1 replaces element 0; index
        /// 0 or a value past the count makes the ObservableCollection indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateCategoryInCategoriesSelectedList(string categoryName, int categoryEnum, int indexOfCategoryChanged)
        {
            DimensionCategoryViewModel currentUpdatedDimensionSettings = new DimensionCategoryViewModel(
                    categoryName,
                    categoryEnum,
                    null,
                    DimStringTieCondition.MostOccurrences,
                   WallLocationReference.PlanCenterline,
                    null,
                    DimensionGroupOption.None,
                    new List<DimensionOption>(),
                    1,
                    1,
                    1,
                    false,
                    true,
                    true,
                    null,
                    new List<string>(),
                    false,
                    false,
                    UpdateComposerDimensionOptions,
                    new List<string>(),
                    false);
            SelectedDimensionCategoryOrGroupSettings[indexOfCategoryChanged - 1] = currentUpdatedDimensionSettings;
        }


        /// <summary>
        /// Callback handed to every category view model created here. It finds the group that
        /// contains the edited instance by equality lookup in DimensionCategories, returns for
        /// standalone categories or Layers groups, and otherwise lets that group update its
        /// composer options.
        /// </summary>
        public void UpdateComposerDimensionOptions(DimensionCategoryViewModel dimensionCategoryViewModel)
        {
            List<GroupDimensionCategoryViewModel> allGroups = SelectedDimensionCategoryOrGroupSettings.OfType<GroupDimensionCategoryViewModel>().ToList();
            if (allGroups == null || !allGroups.Any())
                return;

            // Only the first group holding this instance is updated.
            GroupDimensionCategoryViewModel groupEditedDimensionCategoryBelongsTo = allGroups.FirstOrDefault(x => x.DimensionCategories.Contains(dimensionCategoryViewModel));

            if (groupEditedDimensionCategoryBelongsTo == null || groupEditedDimensionCategoryBelongsTo.CombineStrategy == DimensionGroupingStrategy.Layers)
                return;
            groupEditedDimensionCategoryBelongsTo.UpdateDimensionOptions(dimensionCategoryViewModel);
        }
    }
}
