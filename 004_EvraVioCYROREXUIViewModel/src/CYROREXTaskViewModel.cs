/*
 * Wraps one CYROREXTask for the UI: the constructor copies the task's name, description, tab,
 * action, objects, ribbon flag and dimension selection mode into the view model, and SyncTask
 * writes them back together with the serialised selection lists and the settings from
 * SettingsCollection. SelectableElementsLists holds the task's category selection lists, either
 * single lists or named dimension groups of lists. Each list is built with callbacks into this
 * instance, so picking, deleting or changing a category comes back here and is mirrored into the
 * tag or dimension settings view model chosen by Action. Changes to a list's selection option
 * recompute EnableTaskExecution and, for bundled tasks, call UpdateBundleEnableExecution.
 * CreateTaskSettingsViewModel builds the settings view model for a settings type, and
 * CollectElementsByTaskSettings builds the default lists for a task's objects and action.
 */
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.CommandSettings.SmartAnnotation;
using EvraVio.CYROREX.Model.CommandSettings.SpotAnnotations;
using EvraVio.CYROREX.Model.CommandSettings.Tags;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Model.Utilities;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.Selection;
using EvraVio.CYROREX.UI.ViewModel.State;
using EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections;
using EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Annotation;
using EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Dimension;
using EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Sheets;
using EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.SmartAnnotation;
using EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace EvraVio.CYROREX.UI.ViewModel
{
    /// <summary>
    /// Name, Description, TabHost, Action and DoesTaskUsesLinkModels are assigned here but not
    /// declared in this class, so they come from CYROREXItemViewModel. The view model works on its
    /// own copies of the task's values, and the task only sees edits after SyncTask runs.
    /// </summary>
    public class CYROREXTaskViewModel : CYROREXItemViewModel
    {
        /// <summary>
        /// The model being edited. The reference cannot be replaced, and SyncTask writes into this
        /// object. UpdateElementsForSelection reads Task.Action and Task.ProjectElement directly
        /// instead of the copies held in Action and ProjectElement.
        /// </summary>
        public CYROREXTask Task { get; }

        /// <summary>
        /// Copied from the task in the constructor. It is not written back by SyncTask.
        /// </summary>
        public TaskObject ActionObject { get; set; }

        /// <summary>
        /// Copied from the task in the constructor. It picks the first messages in
        /// SetTaskRunToolTip and is passed to some settings view models in
        /// CreateTaskSettingsViewModel.
        /// </summary>
        public TaskObject ProjectElement { get; set; }

        public string Selector { get; set; } = "1";

        /// <summary>
        /// The settings view model for this task. Most methods type-test it against
        /// TaskTagSettingsViewsModel, TaskDimViewCategorySettingsViewModel and the creation
        /// settings types, and they skip the mirroring step when it is another type. SyncTask and
        /// CopySettings dereference it without a null check, so it must be set before they run.
        /// </summary>
        public ITaskSettingViewModelCollection SettingsCollection { get; set; }

        /// <summary>
        /// When true, selection changes call UpdateBundleEnableExecution so the owning bundle can
        /// recompute its own state. It also stops CopySettings from switching the copy to bundled
        /// dimension selection mode.
        /// </summary>
        public bool IsPartOfBundle { get; set; }
        
        /// <summary>
        /// Set to false directly when a list switches to DontSelect, and otherwise recomputed by
        /// ElementSelectionListSelectionChange.
        /// </summary>
        public bool EnableTaskExecution { get; set; }
        public bool IsTaskInRibbon { get; set; }

        /// <summary>
        /// Loaded from Task.DimensionSelectionMode in the constructor and stored back by SyncTask.
        /// </summary>
        public SelectionModeEnum SelectionModeSelected { get; set; }

        /// <summary>
        /// Refreshed from SetTaskRunToolTip at the end of ElementSelectionListSelectionChange. The
        /// DontSelect branch of the list property handler does not refresh it.
        /// </summary>
        public string MessageTaskRunExecution { get; set; } = "Run Task";

        /// <summary>
        /// Fixed two-line text set once in the constructor. Only this class can change it.
        /// </summary>
        public string AvailableCategoriesForByLineDimensionsText { get;private set; }

        /// <summary>
        /// Supplied by whoever owns the bundle. The handler in PropertyChangedInsideList invokes it
        /// without a null check whenever IsPartOfBundle is true, whereas
        /// ElementSelectionListSelectionChange checks it for null first.
        /// </summary>
        public System.Action UpdateBundleEnableExecution { get; set; }

        public CYROREXTaskViewModel(CYROREXTask cyrorexTask)
        {
            Task = cyrorexTask;
            Name = Task.Name;
            Description = Task.Description;
            TabHost = Task.TabHost;
            Action = Task.Action;
            ActionObject = Task.ActionObject;
            ProjectElement = Task.ProjectElement;
            IsTaskInRibbon = cyrorexTask.IsTaskInRibbon;

            // The handler is attached before any list is added, so every list added later through
            // SelectableElementsLists.Add gets its selection-option handler.
            SelectableElementsLists.CollectionChanged += OnSelectableElementsListsCollectionChanged;
            SelectionModeSelected = cyrorexTask.DimensionSelectionMode;

            AvailableCategoriesForByLineDimensionsText = "Walls / Curtain Walls - Plan" + Environment.NewLine +
                                                          "Grids - Plan";

            // The property initializer runs before this body, so the collection is still empty
            // here and this call subscribes to nothing. Lists added later are handled by the
            // CollectionChanged handler.
            SubscribeToChanges(SelectableElementsLists.ToList());
            
        }

        /// <summary>
        /// The order of this collection matters. A list's index becomes its IndexOrderList and is
        /// used as the position in the tag or dimension settings. The collection's Count at
        /// creation time becomes the first constructor argument of a new list. Because the property
        /// is get-only, handlers attached in the constructor stay attached to the same collection.
        /// </summary>
        public ObservableCollection<BaseViewModelSelectionList> SelectableElementsLists { get; } =
         new ObservableCollection<BaseViewModelSelectionList>();

        // For storing logic of list creation etc.
        private (List<ElementSelectionList>, List<GroupedElementSelectionLists>) CreateElementSelectionLists()
        {
            // Both results are filled in collection order, and each kind of list is converted by
            // its own static Save method.
            var elementSelectionLists = new List<ElementSelectionList>();
            var groupedElementSelectionLists = new List<GroupedElementSelectionLists>();


            // Lists of any other BaseViewModelSelectionList subtype match neither branch and are
            // left out of the saved task.
            foreach (var list in SelectableElementsLists)
            {
                if (list is ElementViewModelSelectionList elementViewModelSelectionList) {
                    elementSelectionLists.Add(ElementViewModelSelectionList.SaveElementSelectionList(elementViewModelSelectionList));
                }
                else if (list is GroupElementViewModelSelectionList groupElementViewModelSelectionList)
                {
                    groupedElementSelectionLists.Add(GroupElementViewModelSelectionList.SaveGroupElementSelectionLists(groupElementViewModelSelectionList));
                }
            }
            // The tuple is unpacked by SyncTask into Task.ElementSelectionLists and
            // Task.GroupedElementSelectionLists.
            return (elementSelectionLists, groupedElementSelectionLists);
        }

        /// <summary>
        /// Clears only the first single list whose AllowCategoryChange is false. It does nothing
        /// when there is no such list, and lists inside groups are never looked at.
        /// </summary>
        public void UnselectAllViews()
        {
            // The property pattern already restricts the match to ElementViewModelSelectionList,
            // so the type test below only serves to get a typed variable.
            var elementSelectionListsFirstOrDefault = SelectableElementsLists.FirstOrDefault(x => x is ElementViewModelSelectionList { AllowCategoryChange: false });
            if (elementSelectionListsFirstOrDefault == null ||
                elementSelectionListsFirstOrDefault is not ElementViewModelSelectionList viewSelectionList) return;

            viewSelectionList.ClearList();
        }

        /// <summary>
        /// Removals and resets raise the event with NewItems set to null, so they return early.
        /// Handlers attached to removed lists stay attached.
        /// </summary>
        private void OnSelectableElementsListsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null) return;

            // Find any newly added items that are of type BaseViewModelSelectionList
            var newElementLists = e.NewItems.OfType<BaseViewModelSelectionList>().ToList();
            // Items that are not BaseViewModelSelectionList are dropped by OfType before
            // subscribing.
            SubscribeToChanges(newElementLists);
        }

        /// <summary>
        /// A single list is subscribed directly. For a group, the lists it holds at call time are
        /// subscribed. A list added to a group after the group joined SelectableElementsLists is
        /// not reached by this path, which is why AddDimensionGroupSelection fills a group before
        /// adding it.
        /// </summary>
        private void SubscribeToChanges(List<BaseViewModelSelectionList> lists)
        {
            DebugLogger.Log("SubscribeToChanges -CALLED");
            foreach (var list in lists)
            {
                if (list is ElementViewModelSelectionList elementList)
                {
                    PropertyChangedInsideList(elementList);
                } else if (list is GroupElementViewModelSelectionList groupList)
                {
                    foreach (var elements in groupList.ElementSelectionViewModelsListInsideGroup)
                    {
                        PropertyChangedInsideList(elements);
                    }
                }
            }
        }

        /// <summary>
        /// The handler is an anonymous lambda, so it cannot be detached. Calling this twice for the
        /// same list makes each change run the handler twice.
        /// </summary>
        private void PropertyChangedInsideList(ElementViewModelSelectionList listVM)
        {
            listVM.PropertyChanged += (_, e) =>
            {
                // Only a change of the selection option matters here. All other property changes
                // on the list are ignored.
                if (e.PropertyName != nameof(listVM.ElementSelectionOptionSelected)) return;
                // Switching any list to DontSelect disables execution at once, without the
                // visibility check that ElementSelectionListSelectionChange applies.
                if (listVM.ElementSelectionOptionSelected == ElementSelectionOption.DontSelect)
                {
                    EnableTaskExecution = false;
                    if (IsPartOfBundle)
                    {
                        UpdateBundleEnableExecution();
                        DebugLogger.Log("UpdateBundleEnableExecution called");
                    }
                    
                }
                else
                {
                    // Any other option triggers the full recomputation across all single lists.
                    // That method also calls the bundle callback itself when IsPartOfBundle is
                    // true and the callback is set.
                    ElementSelectionListSelectionChange();
                    if (IsPartOfBundle)
                    {
                        UpdateBundleEnableExecution();
                        DebugLogger.Log("UpdateBundleEnableExecution called");
                    }
                }
            };
        }

        /// <summary>
        /// The checks run in order and the first match wins. An executable task always reads "Run
        /// Task". Otherwise ProjectElement is tested before Action: a task with ProjectElement Room
        /// and Action Tag gets the room message, not the view message. The level, scope box and
        /// room words come from LanguageConverter.
        /// </summary>
        public string SetTaskRunToolTip()
        {
            if (EnableTaskExecution) return "Run Task";
            if (ProjectElement == TaskObject.Level) return $"Select at least 1 {LanguageConverter.LevelString()}";
            if (ProjectElement == TaskObject.Viewport)return $"Select at least 1 {LanguageConverter.LevelString()} and 1 {LanguageConverter.ScopeBoxString()} ";
            if (ProjectElement == TaskObject.Room)return $"Select at least 1 {LanguageConverter.RoomString()} ";
            // These five actions share one message, because their first default list is a view
            // list.
            if (Action == ItemAction.Dimension || Action == ItemAction.Tag || Action == ItemAction.SpotElevation || Action == ItemAction.SpotCoordinate || Action == ItemAction.Undim) return $"Select at least 1 view";
            if (Action == ItemAction.Place) return $"Select at least 1 sheet and 1 view";
            return "No elements selected";
        }

        /// <summary>
        /// Used by the add button on GUI.
        /// </summary>
        public void AddCategorySelection()
        {
            // Any exception is caught below and reported, so the GUI button never sees it.
            try
            {
                // Nothing is added to a task that has no lists yet, so this only extends the lists
                // that CollectElementsByTaskSettings or a loaded task already created.
                if (!SelectableElementsLists.Any())
                {
                    DebugLogger.Log("SelectableElementsLists empty");
                    return;
                }
                
                CategoryViewModel? categoryViewModel;
                IEnumerable<CategoryViewModel> listCategories;
                // Dimension tasks may only offer categories that also appear in
                // RevitStateViewModel.Instance.SupportedCategories. Other actions may offer every
                // category.
                if(Action == ItemAction.Dimension)
                {
                    listCategories = RevitStateViewModel.Instance.Categories.Where(c => RevitStateViewModel.Instance.SupportedCategories.Any(s => s.Equals(c))).ToList();
                }
                else
                {
                    listCategories = RevitStateViewModel.Instance.Categories.ToList();
                }
                // Takes the first candidate whose ElementId is not used by a top-level single
                // list; lists inside dimension groups are not counted. For example, if the
                // candidates are ids 5, 7 and 9 and the lists use 5 and 9, the new list gets 7.
                categoryViewModel = listCategories
                    .FirstOrDefault(c => !SelectableElementsLists.OfType<ElementViewModelSelectionList>()
                        .Select(l => l.Category.ElementId)
                        .Contains(c.ElementId));
                // Null means every candidate category is already in use, or there are no
                // candidates at all.
                if (categoryViewModel == null)
                {
                    DebugLogger.Log($"categoryViewModel == null");
                    return;
                }

                AddNewCategorySelectionList(categoryViewModel);
            }
            catch (Exception ex)
            {
                // The catch logs the stack trace, records a failed AddCategory entry through
                // CYROREXLogger, overwrites error_log.txt on the desktop with the full exception
                // text, and posts an ErrorCYROREX analytics event whose message carries a fixed
                // prefix. The exception is not rethrown.
                DebugLogger.Log($"AddCategorySelection " + ex.StackTrace);

                var log = new AppLog()
                {
                    Status = Status.Failed,
                    AppAction = AppAction.AddCategory,
                    Notes = ex.Message
                };
                CYROREXLogger.Log(log);
                // File.WriteAllText replaces the file each time, so only the most recent failure
                // is kept.
                File.WriteAllText(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), "error_log.txt"), ex.ToString());
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(Analytics.Enum.EventName.ErrorCYROREX.ToString(), Analytics.AnalyticsEventStatus.Failed,
                    new List<Analytics.AnalyticsEventParam>() { new Analytics.AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(), Analytics.Helper.AnalyticsHelper.TrimErrorAndGetLine("ec3f:" + ex.Message + ex.StackTrace)) }, true);
            }
        }

        public void AddDimensionGroupSelection()
        {
            try
            {
                // As with single lists, a new group is only offered once the task already has
                // lists.
                if (!SelectableElementsLists.Any())
                {
                    DebugLogger.Log("SelectableElementsLists empty");
                    return;
                }

                // Unlike AddCategorySelection, this path always filters to the supported
                // categories, whatever the action.
                var listCategories = RevitStateViewModel.Instance.Categories.Where(c => RevitStateViewModel.Instance.SupportedCategories.Any(s => s.Equals(c))).ToList();
                // Groups are named by the number of groups that already exist: the first is "New
                // Dimension Group", and the next ones are "New Dimension Group 1", "New Dimension
                // Group 2", and so on; when that name is already in use, the number is raised until
                // the name is free. Dimension settings locate a group by this name, as
                // DeleteDimensionCategoryGroup shows.
                var existingGroupNames = SelectableElementsLists.OfType<GroupElementViewModelSelectionList>().Select(g => g.GroupName).ToList();
                var groupNumber = existingGroupNames.Count;
                var groupName = groupNumber < 1 ? "New Dimension Group" : $"New Dimension Group {groupNumber}";
                // Worked example: with existing groups "New Dimension Group" and "New Dimension
                // Group 2", groupNumber starts at 2, "New Dimension Group 2" is taken, so the loop
                // moves on to "New Dimension Group 3".
                while (existingGroupNames.Contains(groupName))
                {
                    groupNumber++;
                    groupName = $"New Dimension Group {groupNumber}";
                }
                var groupElementViewModelSelectionList = new GroupElementViewModelSelectionList(groupName);
                // The first list goes in before the group joins SelectableElementsLists, so
                // SubscribeToChanges hooks it through the CollectionChanged handler. If there is
                // no supported category, FirstOrDefault gives null, the helper returns null, and
                // the group is added with no lists in it.
                AddNewCategorySelectionListToDimensionGroup(groupElementViewModelSelectionList, listCategories.FirstOrDefault());
                // Added last, which raises CollectionChanged and subscribes the inner list created
                // just above.
                SelectableElementsLists.Add(groupElementViewModelSelectionList);
            }
            catch (Exception ex)
            {
                // Same reporting as AddCategorySelection, but the debug line also includes the
                // exception message.
                DebugLogger.Log($"AddCategorySelection " + ex.Message +" " +ex.StackTrace);

                var log = new AppLog()
                {
                    Status = Status.Failed,
                    AppAction = AppAction.AddCategory,
                    Notes = ex.Message
                };
                CYROREXLogger.Log(log);
                File.WriteAllText(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), "error_log.txt"), ex.ToString());
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(Analytics.Enum.EventName.ErrorCYROREX.ToString(), Analytics.AnalyticsEventStatus.Failed,
                    new List<Analytics.AnalyticsEventParam>() { new Analytics.AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(), Analytics.Helper.AnalyticsHelper.TrimErrorAndGetLine("ec3f:" + ex.Message + ex.StackTrace)) }, true);
            }
        }

        /// <summary>
        /// Creates a list inside a dimension group and mirrors it into the dimension settings under
        /// the group's name. It returns null without change if either argument is null, and
        /// otherwise returns the new list.
        /// </summary>
        public ElementViewModelSelectionList? AddNewCategorySelectionListToDimensionGroup(GroupElementViewModelSelectionList dimensionGroupList, CategoryViewModel categoryViewModel)
        {
            if (categoryViewModel == null || dimensionGroupList == null)
            {
                DebugLogger.Log($"AddNewCategorySelectionList categoryViewModel == null");
                return null;
            }
            DebugLogger.Log($"AddNewCategorySelectionListToDimensionGroup called");
            // The first argument is the count of lists already in the group, so the third list
            // added to a group gets "2". The count is taken from the group, not from
            // SelectableElementsLists.
            var elementViewModelSelectionList = new ElementViewModelSelectionList(dimensionGroupList.ElementSelectionViewModelsListInsideGroup.Count.ToString(),
                true,
                false,
                categoryViewModel,
                UpdateElementsForSelection,
                DeleteElementViewModelSelectionList,
                ElementSelectionListSelectionChange,
                true);
            // The list is added to the group only, so it is not subscribed by SubscribeToChanges
            // here. When this runs for a group already in SelectableElementsLists, the new list
            // gets no selection-option handler.
            dimensionGroupList.ElementSelectionViewModelsListInsideGroup.Add(elementViewModelSelectionList);

            if (SettingsCollection is TaskDimViewCategorySettingsViewModel taskDimViewCategorySettingsViewModel)
            {
                // Passes -1 as the position, whereas UpdateElementsForSelection passes the list's
                // actual index inside the group. Settings of any other type are left alone.
                taskDimViewCategorySettingsViewModel.AddCategoryToSettingsInDimensionGroup(dimensionGroupList,categoryViewModel.Name, categoryViewModel.ElementId, -1);
            }
            return elementViewModelSelectionList;
        }
        /// <summary>
        /// Every path returns null, so callers cannot get the new list from this method. Unlike
        /// AddNewCategorySelectionList, the tag branch only adds the category to the tag settings
        /// when no CategoriesSelected entry already tags that ElementId.
        /// </summary>
        public ElementViewModelSelectionList? AddCategorySelectionList(CategoryViewModel categoryViewModel, bool canRemove = true)
        {
            if (categoryViewModel == null)
            {
                return null;
            }
            // The first argument is the current count, taken before the add, so with two lists
            // present the new one gets "2".
            var elementViewModelSelectionList = new ElementViewModelSelectionList(SelectableElementsLists.Count.ToString(),
                true,
                false,
                categoryViewModel,
                UpdateElementsForSelection,
                DeleteElementViewModelSelectionList,
                ElementSelectionListSelectionChange,
                true);

            // The list is added before any settings are touched. A failure in the settings update
            // below leaves the list in place.
            SelectableElementsLists.Add(elementViewModelSelectionList);


            // Only tag and dimension tasks keep per-category settings, so other actions stop after
            // adding the list.
            if (Action != ItemAction.Tag && Action != ItemAction.Dimension)
            {
                return null;
            }

            // The duplicate check compares CategoryIdBeingTagged with the list's ElementId, so
            // adding a second list for a category that is already tagged leaves the tag settings
            // unchanged.
            if (Action == ItemAction.Tag && SettingsCollection is TaskTagSettingsViewsModel taskTagSettingsViewsModel && taskTagSettingsViewsModel.CategoriesSelected
                .FirstOrDefault(x => x.CategoryIdBeingTagged.Equals(categoryViewModel.ElementId)) == null)
            {
                taskTagSettingsViewsModel.AddCategoryToLoadedTagsList(categoryViewModel);
                return null;
            }


            // A tag task whose category already exists also reaches here. Because the action is
            // Tag, this dimension branch does nothing for it.
            if (Action == ItemAction.Dimension && SettingsCollection is TaskDimViewCategorySettingsViewModel DimensionTagSettingsViewsModel)
            {
                DebugLogger.Log($"AddCategoryToSelectedDimensionCategories called {categoryViewModel.Name} {categoryViewModel.ElementId}");
                DimensionTagSettingsViewsModel.AddCategoryToSelectedDimensionCategories(categoryViewModel.Name, categoryViewModel.ElementId);
            }
            return null;
        }

        /// <summary>
        /// Same as AddCategorySelectionList, except that for tag tasks the category is always added
        /// to the tag settings, with no duplicate check. Every path returns null. This is the
        /// method AddCategorySelection uses.
        /// </summary>
        public ElementViewModelSelectionList? AddNewCategorySelectionList(CategoryViewModel categoryViewModel, bool canRemove = true)
        {
            if (categoryViewModel == null)
            {
                DebugLogger.Log($"AddNewCategorySelectionList categoryViewModel == null");
                return null;
            }

            DebugLogger.Log("CATEGORYVIEWMODEL AddNewCategorySelectionList ");
            DebugLogger.Log(categoryViewModel.Name);
            DebugLogger.Log(categoryViewModel.ElementId);

            // The first argument comes from the current count, exactly as in
            // AddCategorySelectionList.
            var elementViewModelSelectionList = new ElementViewModelSelectionList(SelectableElementsLists.Count.ToString(),
                true,
                false,
                categoryViewModel,
                UpdateElementsForSelection,
                DeleteElementViewModelSelectionList,
                ElementSelectionListSelectionChange,
                true);

            SelectableElementsLists.Add(elementViewModelSelectionList);

            if (Action != ItemAction.Tag && Action != ItemAction.Dimension)
            {
                return null;
            }

            // A tag task ends here after updating the tag settings. The dimension branch below
            // applies only to dimension tasks.
            if (Action == ItemAction.Tag && SettingsCollection is TaskTagSettingsViewsModel taskTagSettingsViewsModel)
            {
                taskTagSettingsViewsModel.AddCategoryToLoadedTagsList(categoryViewModel);
                DebugLogger.Log("AddCategoryToLoadedTagsList called");
                return null;
            }

            if (Action == ItemAction.Dimension && SettingsCollection is TaskDimViewCategorySettingsViewModel DimensionTagSettingsViewsModel)
            {
                DimensionTagSettingsViewsModel.AddCategoryToSelectedDimensionCategories(categoryViewModel.Name, categoryViewModel.ElementId);
            }
            return null;
        }

        /// <summary>
        /// Execution is enabled only when no visible single list is set to DontSelect and every
        /// visible SelectByPicker list has a non-null FilteredElementViewModels and at least one
        /// selected element. Example: with one visible SelectByPicker list holding no selected
        /// elements, the result is false; hiding that list makes it true. Lists inside dimension
        /// groups are not checked.
        /// </summary>
        public void ElementSelectionListSelectionChange()
        {
            EnableTaskExecution = !SelectableElementsLists.OfType<ElementViewModelSelectionList>()
                .Any(l => l.IsListVisible && l.ElementSelectionOptionSelected == ElementSelectionOption.DontSelect)
                && SelectableElementsLists.OfType<ElementViewModelSelectionList>()
                    .Where(l => l.IsListVisible && l.ElementSelectionOptionSelected == ElementSelectionOption.SelectByPicker)
                    .All(l => l.FilteredElementViewModels != null && l.SelectedFilteredElementViewModels.Any());
            // The bundle is told after EnableTaskExecution changes, so it reads the new value.
            if (IsPartOfBundle && UpdateBundleEnableExecution != null) UpdateBundleEnableExecution();
            // The tooltip is computed last, because SetTaskRunToolTip reads EnableTaskExecution
            // first.
            MessageTaskRunExecution = SetTaskRunToolTip();
        }

        /// <summary>
        /// Removes a top-level list and its category from the tag or dimension settings, looked up
        /// by ElementId. Lists inside groups use
        /// DeleteElementViewModelSelectionListAndSettingsInsideGroup instead. The settings are
        /// updated whether or not Remove found the list.
        /// </summary>
        public void DeleteElementViewModelSelectionList(ElementViewModelSelectionList selectionListToDelete)
        {
            SelectableElementsLists.Remove(selectionListToDelete);
            if (Action != ItemAction.Tag && Action != ItemAction.Dimension)
            {
                return;
            }
            if (Action == ItemAction.Tag && SettingsCollection is TaskTagSettingsViewsModel taskTagSettingsViewsModel)
            {
                // The tag category is removed by the deleted list's category id, so any other tag
                // entry with the same id is affected too.
                taskTagSettingsViewsModel.DeleteTagCategory(selectionListToDelete.Category.ElementId);
                return;
            }
            if (Action == ItemAction.Dimension && SettingsCollection is TaskDimViewCategorySettingsViewModel DimensionTagSettingsViewsModel)
            {
                DimensionTagSettingsViewsModel.DeleteDimensionCategory(selectionListToDelete.Category.ElementId);
            }
        }

        /// <summary>
        /// The group's settings are found by GroupName alone, which is why
        /// AddDimensionGroupSelection keeps group names unique.
        /// </summary>
        public void DeleteGroupElementViewModelSelectionList(GroupElementViewModelSelectionList groupSelectionListToDelete)
        {
            SelectableElementsLists.Remove(groupSelectionListToDelete);
            if (Action != ItemAction.Dimension)
            {
                return;
            }
            if (Action == ItemAction.Dimension && SettingsCollection is TaskDimViewCategorySettingsViewModel DimensionTagSettingsViewsModel)
            {
                DimensionTagSettingsViewsModel.DeleteDimensionCategoryGroup(groupSelectionListToDelete.GroupName);
            }
        }

        /// <summary>
        /// Removes one list from a group and, for dimension settings, the matching entry found by
        /// group name and category id. It does nothing when the list is not in the group.
        /// UpdateElementsForSelection calls it for each list that a category change pushes out of
        /// the group.
        /// </summary>
        public void DeleteElementViewModelSelectionListAndSettingsInsideGroup(GroupElementViewModelSelectionList groupSelectionListToDelete, ElementViewModelSelectionList selectionListToDelete)
        {
            DebugLogger.Log($"DeleteElementViewModelSelectionListInsideGroup called");
            if (!(groupSelectionListToDelete.ElementSelectionViewModelsListInsideGroup.Contains(selectionListToDelete))) return;

            DebugLogger.Log($"DeleteElementViewModelSelectionListInsideGroup called");
            groupSelectionListToDelete.ElementSelectionViewModelsListInsideGroup.Remove(selectionListToDelete);

            if (SettingsCollection is TaskDimViewCategorySettingsViewModel DimensionTagSettingsViewsModel)
            {
                DimensionTagSettingsViewsModel.DeleteDimensionCategoryInsideGroup(groupSelectionListToDelete.GroupName, selectionListToDelete.Category.ElementId);
            }
        }

        /// <summary>
        /// Adds the next free category to a dimension group. It returns false for actions other
        /// than Tag and Dimension, for a null group, for an empty group, or when no candidate is
        /// free. For settings other than dimension settings it returns true without adding
        /// anything.
        /// </summary>
        public bool AddElementViewModelSelectionListInsideGroup(GroupElementViewModelSelectionList groupSelectionList)
        {
            if ((Action != ItemAction.Tag && Action != ItemAction.Dimension) || groupSelectionList == null)
            {
                return false;
            }

            if (SettingsCollection is TaskDimViewCategorySettingsViewModel)
            {
                var firstCategorySelected = groupSelectionList.ElementSelectionViewModelsListInsideGroup.FirstOrDefault();

                if (firstCategorySelected == null)
                {
                    return false;
                }

                // Ids of the lists already in the group. A list with a null category maps to -1
                // and is dropped, so it blocks no candidate.
                var usedIds = new HashSet<int>(groupSelectionList.ElementSelectionViewModelsListInsideGroup.Select(x => x.Category?.ElementId ?? -1).Where(id => id != -1));
                // Candidates depend on the group's first list. For example, if the candidates are
                // ids 10, 11 and 12 and the group uses 10 and 12, the new list gets 11.
                var availableCategories = groupSelectionList.GetNextAvailableCategories(firstCategorySelected);
                if (!availableCategories.Any())
                {
                    return false;
                }

                var nextAvailable = availableCategories
                    .FirstOrDefault(c => !usedIds.Contains(c.ElementId));

                if (nextAvailable == null)
                {
                    return false;
                }

                DebugLogger.Log("nextAvailable " + nextAvailable.Name);
                DebugLogger.Log("firstCategorySelected "+ firstCategorySelected.Category.Name);
                DebugLogger.Log($"usedIds {usedIds.Count}");
                // Any return value is ignored, since the guards above already rule out the
                // null-argument case.
                AddNewCategorySelectionListToDimensionGroup(groupSelectionList, nextAvailable);
            }
            return true;
        }

        /// <summary>
        /// Searches the top-level single lists first and then the lists inside every group. A match
        /// needs both the category id and the ViewModelGuid text to be equal, and the first match
        /// is returned, or null.
        /// </summary>
        public ElementViewModelSelectionList FindElementSelectionList(int category, string viewModelListGuid)
        {
            var combined = SelectableElementsLists.OfType<ElementViewModelSelectionList>().ToList();
            combined.AddRange(SelectableElementsLists.OfType<GroupElementViewModelSelectionList>().SelectMany(x => x.ElementSelectionViewModelsListInsideGroup));
            return combined.FirstOrDefault(x => x.Category != null && x.Category.ElementId == category && x.ViewModelGuid.ToString() == viewModelListGuid);
        }

        /// <summary>
        /// A method called when a category is to be updated for one of the lists.
        /// </summary>
        /// <param name="categoryToUpdateTo"></param>
        /// <param name="selectionList"></param>
        public void UpdateElementsForSelection(CategoryViewModel categoryToUpdateTo,
            ElementViewModelSelectionList selectionList)
        {
            // Every exception is caught below and reported to analytics only. The changes made
            // before the failure are not rolled back.
            try
            {
                DebugLogger.Log($"UpdateElementsForSelection called");

                // A list without a category cannot be matched to settings, so nothing is changed.
                if (selectionList.Category == null)
                {
                    DebugLogger.Log($"UpdateElementsForSelection selectionlist category is null");
                    return;
                }

                // View-category lists never change category through this path, and choosing the
                // same category again is a no-op.
                if (selectionList.Category.ElementId == EnumToIntConverter.ViewCategoryEnum || categoryToUpdateTo.ElementId == selectionList.Category.ElementId)
                {
                    DebugLogger.Log($"UpdateElementsForSelection {selectionList.Category.ElementId}");
                    DebugLogger.Log($"UpdateElementsForSelection categoryToUpdateTo {categoryToUpdateTo.ElementId}");
                    return;
                }

                // Guards against a callback from a list that no longer belongs to this task, for
                // example one already deleted. It posts a failed task_created event with the task
                // properties and the target category, and makes no change.
                if (FindElementSelectionList(selectionList.Category.ElementId, selectionList.ViewModelGuid.ToString()) == null)
                {
                    
                    CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(Analytics.Enum.EventName.task_created.ToString(),Analytics.AnalyticsEventStatus.Failed, new List<Analytics.AnalyticsEventParam>
                    {
                        new Analytics.AnalyticsEventParam(Analytics.Enum.EventProperty.TaskProperties.ToString() ,Analytics.Helper.AnalyticsHelper.TrimErrorAndGetLine("9085:" + Task.GetCYROREXTaskProperty())),
                        new Analytics.AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(), Analytics.Helper.AnalyticsHelper.TrimErrorAndGetLine("9085:"+"IndexOrderList is -1."+"Category " + categoryToUpdateTo.Name))
                    }, true);
                    DebugLogger.Log($"UpdateElementsForSelection Doesn't contain list - CATEGORY - {selectionList.Category.ElementId}");
                    DebugLogger.Log($"UpdateElementsForSelection Doesn't contain list");
                    return;
                }
                // The list is updated before its index and the settings, so the steps below see
                // the new element set.
                selectionList.UpdateElementsForSelectionFromCategory(categoryToUpdateTo, true);
                // The index comes from the top-level collection. For a list inside a group IndexOf
                // returns -1, so IndexOrderList becomes "-1".
                selectionList.IndexOrderList = SelectableElementsLists.IndexOf(selectionList).ToString();
                // Only Create tasks whose project element is Category or Text rename their naming
                // scheme from the new category.
                if((Task.Action == ItemAction.Create && Task.ProjectElement == TaskObject.Category) || (Task.Action == ItemAction.Create && Task.ProjectElement == TaskObject.Text)) UpdateNamingSchemeFromNewCategory(categoryToUpdateTo);
                if (SettingsCollection is TaskTagSettingsViewsModel taskTagSettingsViewsModel)
                {
                    // Only categories that have an entry in
                    // RevitStateViewModel.Instance.TagCategories can be tagged. Without one, the
                    // tag settings are left unchanged.
                    var categorySelected = RevitStateViewModel.Instance.TagCategories.FirstOrDefault(x => x.CategoryIdBeingTagged.Equals(categoryToUpdateTo.ElementId));
                    DebugLogger.Log($"category To Update To {categoryToUpdateTo.ElementId}");
                    if (categorySelected == null)
                    {
                        DebugLogger.Log($"Category selected does not contain a tag category. {categoryToUpdateTo.ElementId}");
                        return;
                    }

                    // The tag settings receive the result of Clone, not the entry held by
                    // RevitStateViewModel.
                    var catCopy = categorySelected.Clone();


                    // The settings entry at the list's top-level position is replaced, so tag
                    // settings and lists must stay in the same order.
                    taskTagSettingsViewsModel.UpdateCategoryInLoadedTagsList(catCopy, int.Parse(selectionList.IndexOrderList));

                    // Worked example: with other lists on categories 3 and 4, and the changed list
                    // now tagging 8, the kept set is {3, 4, 8}. Any tag setting tagging a category
                    // outside that set, such as the old category 5, is marked for removal.
                    var categories = SelectableElementsLists.OfType<ElementViewModelSelectionList>()
                        .Where(e => !e.Equals(selectionList))
                        .Select(x => x.Category.ElementId).ToList();

                    categories.Add(catCopy.CategoryIdBeingTagged);
                    var indexsToRemove = new List<int>();
                    // A running position, counting every entry so that the indexes recorded match
                    // the positions in CategoriesSelected.
                    var categoriesInTagSettings = 0;
                    foreach (var categoryInTagSettings in taskTagSettingsViewsModel.CategoriesSelected)
                    {
                        DebugLogger.Log($"categoryInTagSettings CategoryIdBeingTagged {categoryInTagSettings.CategoryIdBeingTagged}");
                        if (!categories.Contains(categoryInTagSettings.CategoryIdBeingTagged))
                        {
                            indexsToRemove.Add(categoriesInTagSettings);
                        }
                        categoriesInTagSettings++;
                    }

                    // Removing from the highest index down keeps the earlier indexes valid. For
                    // marks {1, 3}, index 3 goes first, then 1.
                    foreach (var index in indexsToRemove.OrderByDescending(x=>x))
                    {
                        if (index >= 0 && index < taskTagSettingsViewsModel.CategoriesSelected.Count)
                        {
                            taskTagSettingsViewsModel.CategoriesSelected.RemoveAt(index);
                            DebugLogger.Log("categories tag removed");
                        }
                    }
                    return;
                }

                // Everything below applies to dimension settings only. Any other settings type has
                // nothing more to update.
                if (SettingsCollection is not TaskDimViewCategorySettingsViewModel taskDimViewCategorySettingsViewModel)
                {
                    return;
                }

                GroupElementViewModelSelectionList? groupElementViewModelSelectionList = null;
                // Decides whether the changed list sits inside a dimension group, which determines
                // how its settings are addressed.
                if (SelectableElementsLists.Any(x => x is GroupElementViewModelSelectionList))
                {
                    groupElementViewModelSelectionList = SelectableElementsLists.OfType<GroupElementViewModelSelectionList>()
                        .FirstOrDefault(g => g.ElementSelectionViewModelsListInsideGroup.Contains(selectionList));
                }
                

                if (groupElementViewModelSelectionList != null)
                {
                    // Changing a category inside a group may remove other lists from it. Each list
                    // returned is deleted together with its settings before the changed list is
                    // re-registered.
                    var otherListsDeleted = groupElementViewModelSelectionList.ChangeInCategoryInsideList(selectionList, categoryToUpdateTo);
                    if (otherListsDeleted != null && otherListsDeleted.Any())
                    {
                        foreach (var items in otherListsDeleted)
                        {
                            DeleteElementViewModelSelectionListAndSettingsInsideGroup(groupElementViewModelSelectionList, items);
                        }
                    }
                    // The index is taken after those removals, so it matches the group's current
                    // order.
                    var indexId = groupElementViewModelSelectionList.ElementSelectionViewModelsListInsideGroup.IndexOf(selectionList);
                    // The old entry is removed by the list's current category id, then the new
                    // category is added back at the same position in the group.
                    taskDimViewCategorySettingsViewModel.DeleteDimensionCategoryInsideGroup(groupElementViewModelSelectionList.GroupName,selectionList.Category.ElementId);
                    taskDimViewCategorySettingsViewModel.AddCategoryToSettingsInDimensionGroup(groupElementViewModelSelectionList,categoryToUpdateTo.Name, categoryToUpdateTo.ElementId, indexId);
                }
                else
                {
                    // Outside groups the entry is updated in place at the list's top-level index.
                    // ElementName is passed here, while the group path passes Name.
                    taskDimViewCategorySettingsViewModel.UpdateCategoryInCategoriesSelectedList(categoryToUpdateTo.ElementName, categoryToUpdateTo.ElementId, int.Parse(selectionList.IndexOrderList));
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged locally. The analytics event carries the message
                // and stack trace with a fixed prefix.
                DebugLogger.Log($"UpdateElementsForSelection " + ex.StackTrace);

                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(Analytics.Enum.EventName.ErrorCYROREX.ToString(), Analytics.AnalyticsEventStatus.Failed, new List<Analytics.AnalyticsEventParam>()
                {new Analytics.AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(), Analytics.Helper.AnalyticsHelper.TrimErrorAndGetLine("9085:"+ex.Message+ex.StackTrace))
                }, true);
            }
        }

        /// <summary>
        /// Refreshes the parameter choices everywhere they appear: naming schemes and parameter
        /// setters of view creation settings, the naming scheme of sheet creation settings, and the
        /// filter set of every list, including lists inside groups. Lists without a FilterSet are
        /// skipped.
        /// </summary>
        public void UpdateAllSelectableParameters()
        {
            if(SettingsCollection is TaskCreateViewSettingsViewModel taskCreateViewSettingsViewModel)
            {
                foreach (var createView in taskCreateViewSettingsViewModel.ViewCreationSettings)
                {
                    createView.NamingScheme.RefreshParameterViewModels();
                    createView.ParameterSetterViewModel.RefreshSelectableParameters();
                }
            }
            if (SettingsCollection is TaskSheetCreationSettingsViewModel taskSheetCreationSettingsViewModel)
            {
                taskSheetCreationSettingsViewModel.NamingScheme.RefreshParameterViewModels();
            }
            foreach (var selectableList in SelectableElementsLists)
            {
                if (selectableList is ElementViewModelSelectionList elementViewModelSelectionList)
                {
                    if (elementViewModelSelectionList.FilterSet != null)
                    {
                        elementViewModelSelectionList.FilterSet.RefreshSelectableParameters();
                    }
                }else if (selectableList is GroupElementViewModelSelectionList groupViewModelSelectionList)
                {
                    foreach (var elementList in groupViewModelSelectionList.ElementSelectionViewModelsListInsideGroup)
                    {
                        if (elementList.FilterSet != null)
                        {
                            elementList.FilterSet.RefreshSelectableParameters();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used for views and sheets.
        /// </summary>
        /// <param name="categoryToUpdateTo"></param>
        public void UpdateNamingSchemeFromNewCategory(CategoryViewModel categoryToUpdateTo)
        {
            // View creation settings update every creation entry's naming scheme and stop. Sheet
            // creation settings have a single naming scheme. Any other settings type is left
            // alone.
            if (SettingsCollection is TaskCreateViewSettingsViewModel taskCreateViewSettingsViewModel)
            {
                foreach (var createView in taskCreateViewSettingsViewModel.ViewCreationSettings)
                {
                    createView.NamingScheme.UpdateNamingSchemeCategoryAndNamingUnits(categoryToUpdateTo.ElementId);
                }
                return;
            }
            if (SettingsCollection is not TaskSheetCreationSettingsViewModel taskSheetCreationSettingsViewModel)
            {
                return;
            }

            taskSheetCreationSettingsViewModel.NamingScheme.UpdateNamingSchemeCategoryAndNamingUnits(categoryToUpdateTo.ElementId);
        }

        /// <summary>
        /// The settings type decides which settings view model is built. Any settings type not
        /// listed here throws CYROREXException.
        /// </summary>
        public static ITaskSettingViewModelCollection CreateTaskSettingsViewModel(CYROREXTaskViewModel cyrorexTaskViewModel,
            ISDWTaskSettings opSettings)
        {
            // Read once here for the view creation case. The sheet creation case reads the same
            // property directly.
            var taskObject = cyrorexTaskViewModel.ProjectElement;

            // Dispatch is by the runtime type of the settings, and the first case that matches
            // wins.
            switch (opSettings)
            {
                case SheetCreationSettings sheetCreationSettings:
                    return new TaskSheetCreationSettingsViewModel(sheetCreationSettings, cyrorexTaskViewModel.ProjectElement);
                case SheetPackSettings sheetPackSettings:
                    DebugLogger.Log("tasksheetpacksettings CYROREXTaskViewModel Name " + cyrorexTaskViewModel.Name);
                    return new TaskSheetPackSettingsViewModel(sheetPackSettings);
                case ViewCreationSettings viewCreationSettings:
                    return new TaskCreateViewSettingsViewModel(taskObject, viewCreationSettings);
                case DimensionViewByCategorySettings dimensionViewByTypeSettings:
                    return new TaskDimViewCategorySettingsViewModel(dimensionViewByTypeSettings);
                case SheetImportSettings sheetImportSettings:
                    // Only the import settings keep a reference to the task view model.
                    // CopySettings points that reference back at the copy after building it from
                    // the source.
                    return new TaskSheetImportSettingsViewModel(sheetImportSettings, cyrorexTaskViewModel);
                case TagCreationSettings tagCreationSettings:
                    return new TaskTagSettingsViewsModel(tagCreationSettings);
                case LegendCreationSettings legendCreationSettings:
                    return new TaskCreateLegendCategorySettingsViewModel(legendCreationSettings);
                case SpotElevationSettings spotElevationSettings:
                    return new TaskSpotElevationSettingsViewModel(spotElevationSettings);
                case SmartAnnotationSettings smartAnnotationSettings:
                    return new TaskSmartAnnotationSettingsViewModel(smartAnnotationSettings);
                case SpotCoordinateSettings spotCoordinateSettings:
                    return new TaskSpotCoordinateSettingsViewModel(spotCoordinateSettings);
                default:
                    // An unrecognised settings type is an error, not a fallback, so a new settings
                    // class needs its own case here.
                    throw new CYROREXException($"View model not found for {opSettings.GetType()}");
            }
        }

        /// <summary>
        /// Builds the default lists for a task from its project object and, for categories, its
        /// action. Every list is wired to this instance's update, delete and selection-change
        /// methods. The first constructor argument is the list's id text ("0", "1"). A category
        /// missing from RevitStateViewModel.Instance.Categories gives the list a null category,
        /// which UpdateElementsForSelection later refuses to change.
        /// </summary>
        public IEnumerable<ElementViewModelSelectionList> CollectElementsByTaskSettings(ItemAction ItemAction, TaskObject actionObject, TaskObject projectObject)
        {
            IList<ElementViewModelSelectionList> lists = new List<ElementViewModelSelectionList>();

            ElementViewModelSelectionList? projectCategory;
            switch (projectObject)
            {
                // Room tasks get one list on the category whose id is
                // EnumToIntConverter.RoomCategoryEnum.
                case TaskObject.Room:
                    projectCategory =
                        new ElementViewModelSelectionList(
                            "0",
                            false,
                            true,
                            RevitStateViewModel.Instance.Categories.FirstOrDefault(c =>
                                c.ElementId.Equals(EnumToIntConverter.RoomCategoryEnum)),
                                UpdateElementsForSelection,
                                DeleteElementViewModelSelectionList,
                ElementSelectionListSelectionChange,
                true);
                    lists.Add(projectCategory);
                    return lists;
                // Level leaves the switch and gets the single list built after it. All other cases
                // return from inside the switch.
                case TaskObject.Level:
                    break;
                // Grid and AnnotationSymbol tasks start with no lists at all.
                case TaskObject.Grid:
                    return lists;
                case TaskObject.AnnotationSymbol:
                    return lists;
                // Insert tasks get one list on category id -2000023. Its second and third flags
                // are both true, unlike the other first lists here.
                case TaskObject.Insert:
                    var annotationSymbolList =
                        new ElementViewModelSelectionList(
                                "0",
                                true,
                                true,
                                RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(-2000023)),
                                UpdateElementsForSelection,
                                DeleteElementViewModelSelectionList,
                                ElementSelectionListSelectionChange,
                true);
                    lists.Add(annotationSymbolList);
                    return lists;
                // View tasks get one list on the view category.
                case TaskObject.View:
                    var gridList =
                        new ElementViewModelSelectionList(
                            "0",
                            false,
                            true,
                            RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(EnumToIntConverter.ViewCategoryEnum)),
                            UpdateElementsForSelection,
                            DeleteElementViewModelSelectionList,
                            ElementSelectionListSelectionChange,
                true);
                    lists.Add(gridList);
                    return lists;
                // Sheet tasks get two lists in a fixed order: the sheet category as "0", then the
                // view category as "1".
                case TaskObject.Sheet:
                    var wallsList = new ElementViewModelSelectionList(
                        "0",
                        false,
                        true,
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(EnumToIntConverter.SheetCategoryEnum)),
                        UpdateElementsForSelection,
                        DeleteElementViewModelSelectionList,
                        ElementSelectionListSelectionChange,
                true);
                    lists.Add(wallsList);
                    var wallDimensionsList = new ElementViewModelSelectionList(
                        "1",
                        false,
                        true,
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(EnumToIntConverter.ViewCategoryEnum)),
                        UpdateElementsForSelection,
                        DeleteElementViewModelSelectionList,
                        ElementSelectionListSelectionChange,
                true);
                    lists.Add(wallDimensionsList);
                    return lists;
                // Viewport tasks get a list on category id -2000240 followed by a scope box list,
                // matching the two selections named in SetTaskRunToolTip.
                case TaskObject.Viewport:
                    var viewPortList = new ElementViewModelSelectionList(
                        "0",
                        false,
                        true,
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(-2000240)),
                        UpdateElementsForSelection,
                        DeleteElementViewModelSelectionList,
                        ElementSelectionListSelectionChange,
                true);
                    lists.Add(viewPortList);
                    var scopeBoxList = new ElementViewModelSelectionList(
                        "1",
                        false,
                        true,
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(EnumToIntConverter.ScopeBoxCategoryEnum)),
                        UpdateElementsForSelection,
                        DeleteElementViewModelSelectionList,
                        ElementSelectionListSelectionChange,
                true);
                    lists.Add(scopeBoxList);
                    return lists;
                // ScopeBox tasks get one sheet list. It is the only list in this method built with
                // false as the last argument.
                case TaskObject.ScopeBox:
                    var scopeBoxSheetList = new ElementViewModelSelectionList(
                        "0",
                        false,
                        true,
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(EnumToIntConverter.SheetCategoryEnum)),
                        UpdateElementsForSelection,
                        DeleteElementViewModelSelectionList,
                        ElementSelectionListSelectionChange,
                false);
                    lists.Add(scopeBoxSheetList);
                    return lists;
                // Category tasks delegate to GetCategorySelectionListsByItemAction, so what they
                // get depends on the action and the action object.
                case TaskObject.Category:
                    foreach (var viewCreationList in GetCategorySelectionListsByItemAction(ItemAction, actionObject))
                    {
                        lists.Add(viewCreationList);
                    }
                    return lists;
                // Text tasks get one list on category id -2000267. Its id is "1" even though it is
                // the only list.
                case TaskObject.Text:
                    var legendList = new ElementViewModelSelectionList(
                        "1",
                        false,
                        true,
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(-2000267)),
                        UpdateElementsForSelection,
                        DeleteElementViewModelSelectionList,
                        ElementSelectionListSelectionChange,
                true);
                    lists.Add(legendList);
                    return lists;
                // An unhandled project object throws, so a new TaskObject needs its own case here.
                default:
                    throw new CYROREXException($"TaskObject {projectObject} not found.");
            }
            // Reached only for Level. It builds the same category id, -2000240, as the first
            // viewport list.
            projectCategory =
                new ElementViewModelSelectionList(
                    "0",
                    false,
                    true,
                    RevitStateViewModel.Instance.Categories.FirstOrDefault(c =>
                        c.ElementId.Equals(-2000240)),
                    UpdateElementsForSelection,
                    DeleteElementViewModelSelectionList,
                    ElementSelectionListSelectionChange,
                true);
            lists.Add(projectCategory);
            return lists;
        }

        /// <summary>
        /// SettingsCollection must be set before this runs. ElementSelectionOptions covers only the
        /// top-level single lists, in collection order, while the saved lists below also include
        /// the groups.
        /// </summary>
        public void SyncTask()
        {
            Task.Name = Name;
            Task.Description = Description;
            Task.Settings = SettingsCollection.CommandSettings;
            Task.TabHost = TabHost;
            Task.ElementSelectionOptions = SelectableElementsLists.OfType<ElementViewModelSelectionList>()
                .Select(l => l.ElementSelectionOptionSelected).ToList();
            Task.IsTaskInRibbon = IsTaskInRibbon;
            DebugLogger.Log($"Selectionmode stored {SelectionModeSelected}");
            Task.DimensionSelectionMode = SelectionModeSelected;

            // Create lists and store them
            var (elementSelectionList, groupedElementSelectionList) = CreateElementSelectionLists();
            DebugLogger.Log($"ElementSelectionLists stored {elementSelectionList.Count}");
            DebugLogger.Log($"GroupedElementSelectionLists stored {groupedElementSelectionList.Count}");
            Task.ElementSelectionLists = elementSelectionList;
            Task.GroupedElementSelectionLists = groupedElementSelectionList;
        }

        /// <summary>
        /// Replaces this task's settings with a fresh view model built from the source's command
        /// settings, and copies the link-model flag. The source, not this instance, is passed as
        /// the owning view model, which is why the import settings are re-pointed right after.
        /// </summary>
        public void CopySettings(CYROREXTaskViewModel source)
        {
            DebugLogger.Log("Copy Settings");
            SettingsCollection = CreateTaskSettingsViewModel(source, source.SettingsCollection.CommandSettings);
            DoesTaskUsesLinkModels = source.DoesTaskUsesLinkModels;

            if (SettingsCollection is TaskSheetImportSettingsViewModel item)
            {
                item.AssociatedCYROREXTaskViewModel = this;
            }
            // For tag tasks, categories are registered again from this instance's own lists:
            // single lists only when AllowCategoryChange is true, and every list inside a group.
            if (Action == ItemAction.Tag && SettingsCollection is TaskTagSettingsViewsModel viewSettingsVM)
            {
                foreach (var selectableList in SelectableElementsLists)
                {
                    if (selectableList is ElementViewModelSelectionList categorySelectionList && categorySelectionList.AllowCategoryChange)
                    {
                        viewSettingsVM.AddCategoryToLoadedTagsList(categorySelectionList.Category);
                    }
                    else if (selectableList is GroupElementViewModelSelectionList groupElementViewModel)
                    {

                        foreach(var groupedSelectionList in groupElementViewModel.ElementSelectionViewModelsListInsideGroup)
                        {
                            viewSettingsVM.AddCategoryToLoadedTagsList(groupedSelectionList.Category);
                        }
                    }
                }
            }

            // Bundled dimension selection mode is carried over from the source only when the
            // source uses dimension settings and this task is not itself part of a bundle.
            if (source.SettingsCollection is TaskDimViewCategorySettingsViewModel && source.SelectionModeSelected == SelectionModeEnum.Bundled && !IsPartOfBundle)
            {
                SelectionModeSelected = SelectionModeEnum.Bundled;
            }

            // Recomputed last, so the copied settings and mode are reflected in
            // EnableTaskExecution and the tooltip.
            ElementSelectionListSelectionChange();
        }

        /// <summary>
        /// Builds the lists for Category tasks by action. Actions without a case return an empty
        /// list.
        /// </summary>
        private IList<ElementViewModelSelectionList> GetCategorySelectionListsByItemAction(ItemAction itemAction, TaskObject actionObject)
        {
            IList<ElementViewModelSelectionList> lists = new List<ElementViewModelSelectionList>();
            switch (itemAction)
            {
                case ItemAction.Create:
                    // Create tasks get the single list for the action object. For an action object
                    // with no case there, null is added to the list.
                    var creation = GetCreationByCategorySelectionListsByTaskObject(actionObject);
                    lists.Add(creation);
                    break;
                case ItemAction.Tag:
                    ElementViewModelSelectionList? updateElementCategoryInListTag;
                    // Tag tasks start with a view list when tagging views, and a sheet list
                    // otherwise. A changeable list on category id -2000011 follows as "1".
                    if (actionObject == TaskObject.View)
                    {
                        var annotationSymbolList =
                        new ElementViewModelSelectionList(
                                "0",
                                false,
                                true,
                                RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(EnumToIntConverter.ViewCategoryEnum)),
                                UpdateElementsForSelection,
                                DeleteElementViewModelSelectionList,
                                ElementSelectionListSelectionChange,
                true);
                        lists.Add(annotationSymbolList);
                    }
                    else
                    {
                        var elementViewModelSelectionList =
                         new ElementViewModelSelectionList(
                                 "0",
                                 false,
                                 true,
                                 RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(EnumToIntConverter.SheetCategoryEnum)),
                                 UpdateElementsForSelection,
                                 DeleteElementViewModelSelectionList,
                                 ElementSelectionListSelectionChange,
                true);
                        lists.Add(elementViewModelSelectionList);
                    }
                    
                    updateElementCategoryInListTag =
                        new ElementViewModelSelectionList(
                            "1",
                            true,
                            false,
                            RevitStateViewModel.Instance.Categories.FirstOrDefault(c =>
                                c.ElementId.Equals(-2000011)),
                                UpdateElementsForSelection,
                                DeleteElementViewModelSelectionList,
                                ElementSelectionListSelectionChange,
                true);
                    lists.Add(updateElementCategoryInListTag);
                    break;
                case ItemAction.Dimension:
                    // Dimension tasks return their own lists directly, without passing through the
                    // shared list.
                    return GetDimensionsByCategorySelectionListsByTaskObject(actionObject);
                case ItemAction.Undim:
                    var elementViewModelUndimSelectionList =
                        new ElementViewModelSelectionList(
                            "0",
                            false,
                            true,
                            RevitStateViewModel.Instance.Categories.FirstOrDefault(c =>
                                c.ElementId.Equals(EnumToIntConverter.ViewCategoryEnum)),
                                UpdateElementsForSelection,
                                DeleteElementViewModelSelectionList,
                                ElementSelectionListSelectionChange,
                true);
                    lists.Add(elementViewModelUndimSelectionList);

                    // Undim tasks use category id -2008044 when it is loaded, and fall back to
                    // -2008000 otherwise. If neither is loaded, the second list gets a null
                    // category.
                    var firstOrDefault1 =
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(-2008044)) ??
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(-2008000));

                    var elementViewModelUndimSelectionListDimension =
                        new ElementViewModelSelectionList(
                            "1",
                            true,
                            false,
                            firstOrDefault1,
                            UpdateElementsForSelection,
                            DeleteElementViewModelSelectionList,
                            ElementSelectionListSelectionChange,
                true);
                    lists.Add(elementViewModelUndimSelectionListDimension);
                    break;
                case ItemAction.SpotElevation:
                case ItemAction.SpotCoordinate:
                    var elementViewModelSelectionListSpotElevationMarker =
                        new ElementViewModelSelectionList(
                            "0",
                            false,
                            true,
                            RevitStateViewModel.Instance.Categories.FirstOrDefault(c =>
                                c.ElementId.Equals(EnumToIntConverter.ViewCategoryEnum)),
                                UpdateElementsForSelection,
                                DeleteElementViewModelSelectionList,
                                ElementSelectionListSelectionChange,
                true);
                    lists.Add(elementViewModelSelectionListSpotElevationMarker);

                    // Spot elevation defaults to the floors category and spot coordinate to id
                    // -2001330. Either falls back to id -2000011 when the default is not loaded.
                    // Example: a SpotCoordinate task in a model without -2001330 gets -2000011.
                    var spotDefaultCategoryId = itemAction == ItemAction.SpotElevation ? EnumToIntConverter.FloorsCategoryEnum : -2001330;
                    var firstOrDefault =
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(spotDefaultCategoryId)) ??
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(-2000011));

                    var elementViewModelSelectionListSpotElevationByCategory =
                        new ElementViewModelSelectionList(
                            "1",
                            true,
                            false,
                            firstOrDefault,
                            UpdateElementsForSelection,
                            DeleteElementViewModelSelectionList,
                            ElementSelectionListSelectionChange,
                true);
                    lists.Add(elementViewModelSelectionListSpotElevationByCategory);
                    break;
            }
            return lists;
        }

        /// <summary>
        /// Creation task object view tasks views and sheets task.
        /// </summary>
        /// <param name="actionObject"></param>
        /// <returns></returns>
        private ElementViewModelSelectionList GetCreationByCategorySelectionListsByTaskObject(TaskObject actionObject)
        {
            ElementViewModelSelectionList? returnedViewModelSelectionList = null;
            // Only Legend, View and Sheet build a list. Any other action object returns null.
            switch (actionObject)
            {
                case TaskObject.Legend:
                    returnedViewModelSelectionList = new ElementViewModelSelectionList(
                            "0",
                            true,
                            false,
                    RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(-2000023)),
                    UpdateElementsForSelection,
                    DeleteElementViewModelSelectionList,
                    ElementSelectionListSelectionChange,
                true);
                    break;
                case TaskObject.View:
                    returnedViewModelSelectionList = new ElementViewModelSelectionList(
                            "0",
                            true,
                            false,
                            RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(-2000011)),
                            UpdateElementsForSelection,
                            DeleteElementViewModelSelectionList,
                            ElementSelectionListSelectionChange,
                true);
                    break;
                case TaskObject.Sheet:
                    returnedViewModelSelectionList = new ElementViewModelSelectionList(
                        "0",
                        true,
                        false,
                            RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(-2000011)),
                            UpdateElementsForSelection,
                            DeleteElementViewModelSelectionList,
                            ElementSelectionListSelectionChange,
                true);
                    break;
            }
            return returnedViewModelSelectionList;
        }

        /// <summary>
        /// Dimension tasks on views get a view list plus a changeable list on category id -2000011.
        /// On sheets they get a sheet list plus the same changeable list. Any other action object
        /// gets an empty list.
        /// </summary>
        private IList<ElementViewModelSelectionList> GetDimensionsByCategorySelectionListsByTaskObject(TaskObject actionObject)
        {
            IList<ElementViewModelSelectionList> elementViewModelSelectionLists = new List<ElementViewModelSelectionList>();
            switch (actionObject)
            {
                case TaskObject.View:
                    var gridList =
                        new ElementViewModelSelectionList(
                            "0",
                            false,
                            true,
                            RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(EnumToIntConverter.ViewCategoryEnum)),
                            UpdateElementsForSelection,
                            DeleteElementViewModelSelectionList,
                            ElementSelectionListSelectionChange,
                true);
                    elementViewModelSelectionLists.Add(gridList);

                    var viewList =
                        new ElementViewModelSelectionList(
                            "1",
                            true,
                            false,
                            RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(-2000011)),
                            UpdateElementsForSelection,
                            DeleteElementViewModelSelectionList,
                            ElementSelectionListSelectionChange,
                true);
                    elementViewModelSelectionLists.Add(viewList);
                    break;
                case TaskObject.Sheet:
                    var categories = new ElementViewModelSelectionList(
                        "0",
                        false,
                        true,
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c =>
                            c.ElementId.Equals(EnumToIntConverter.SheetCategoryEnum)),
                        UpdateElementsForSelection,
                        DeleteElementViewModelSelectionList,
                        ElementSelectionListSelectionChange,
                true);
                    elementViewModelSelectionLists.Add(categories);
                    var dimViewSelectColl = new ElementViewModelSelectionList(
                        "1",
                        true,
                        false,
                        RevitStateViewModel.Instance.Categories.FirstOrDefault(c =>
                            c.ElementId.Equals(-2000011)),
                        UpdateElementsForSelection,
                        DeleteElementViewModelSelectionList,
                        ElementSelectionListSelectionChange,
                true);
                    elementViewModelSelectionLists.Add(dimViewSelectColl);
                    break;
            }
            return elementViewModelSelectionLists;
        }
    }
}
