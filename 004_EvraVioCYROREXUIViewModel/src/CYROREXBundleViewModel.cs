/*
 * Keeps a bundle's ordered task view models and decides whether the bundle may run, also building
 * the per-task hints shown when it may not. Tasks are marked as bundle members and given a
 * callback to RefreshEnableBundleExecution. Handlers on the task collection, on each task's
 * selection-list collection and on each list's ElementSelectionOptionSelected also lead back to
 * that refresh or to the hint rebuild. Every check walks TaskViewModels in order, growing a
 * dictionary keyed by category id with what earlier tasks provide: categories of lists that pick
 * their own input, plus the category of each task's action object. A list set to take elements
 * from a previous task is valid only when an earlier task already put its category in that
 * dictionary. SetDefaultSettings and SetElementSelectionOptionSetting make the same walk to
 * rewrite selection options, and SyncBundle copies the name, description, tab host and task order
 * back to the bundle model.
 */
using System.Collections.Specialized;

namespace EvraVio.CYROREX.UI.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Model;
    using Model.Converters;
    using Analytics;
    using Analytics.Enum;
    using Analytics.Helper;

    using Model.Enums;
    using Model.Exceptions;
    using Model.Task;
    using Model.Utilities;
    using Model.Logger;
    using Model.Models;
    using Selection;

    /// <summary>
    /// The order of TaskViewModels is the order every walk in this class follows, and SyncBundle
    /// writes it to Bundle.Tasks, so moving a task changes which categories count as available to
    /// it.
    /// </summary>
    public class CYROREXBundleViewModel : CYROREXItemViewModel
    {
        #region Properties
        public CYROREXBundle Bundle { get; set; }

        /// <summary>
        /// Being observable, Move, Insert and Remove on this collection raise CollectionChanged,
        /// which rebuilds the hints and, for anything but a move, reapplies default options and
        /// subscribes the added tasks.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<CYROREXTaskViewModel> TaskViewModels { get; private set; }

        /// <summary>
        /// Written only by RefreshEnableBundleExecution; SetTaskRunToolTip reads it to choose
        /// between the single run message and the per-task hints.
        /// </summary>
        public bool EnableBundleExecution { get; private set; }

        public Action<CYROREXException> OnBundleException { get; set; }

        public Action OnBundleCompleted { get; set; }

        public Action<List<CYROREXElementUnit>>? BeforeTaskExecute { get; set; }

        public bool IsExpanded { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// The steps run in a set order: tasks are wired first, then subscribed, then the
        /// collection handler is attached, and only then is the run state computed from the
        /// finished setup.
        /// </summary>
        public CYROREXBundleViewModel(CYROREXBundle newBundle, List<CYROREXTaskViewModel> cyrorexTaskViewModels)
        {
            this.Bundle = newBundle;
            this.Action = ItemAction.Create;

            this.TaskViewModels = cyrorexTaskViewModels.ToObservableCollection();
            foreach (CYROREXTaskViewModel cyrorexTaskViewModel in cyrorexTaskViewModels)
            {
                cyrorexTaskViewModel.IsPartOfBundle = true;
                // Gives each task a way to ask for the bundle-level recheck; when it calls it is
                // up to the task view model.
                cyrorexTaskViewModel.UpdateBundleEnableExecution = RefreshEnableBundleExecution;
            }

            // The initial tasks must be subscribed here, because the CollectionChanged handler
            // only sees tasks added after this point.
            this.SubscribeToChanges(this.TaskViewModels.ToList());
            this.TaskViewModels.CollectionChanged += OnTaskViewModelsCollectionChanged;
            this.RefreshEnableBundleExecution();
            this.MessageBundleRunExecution = this.SetTaskRunToolTip();
        }

        /// <summary>
        /// Each entry pairs a task name with a hint for that task; the default holds one entry with
        /// the "Run Bundle" text.
        /// </summary>
        public List<(string, string)> MessageBundleRunExecution { get; set; } = [("", "Run Bundle")];

        /// <summary>
        /// When execution is enabled this returns only the run entry. Otherwise it walks the tasks
        /// in order and adds at most one hint per task that reports EnableTaskExecution as false,
        /// choosing the text by the task's ProjectElement or Action. If no branch matches, a
        /// blocked bundle yields an empty list.
        /// </summary>
        public List<(string, string)> SetTaskRunToolTip()
        {
            if (this.EnableBundleExecution)
            {
                return [("", "Run Bundle")];
            }

            // Track categories that will be produced by earlier tasks in this bundle.
            // Non-category outputs are ignored.
            Dictionary<int, bool> availableCategoryOutputs = new();

            List<(string, string)> messages = new();

            foreach (var item in this.TaskViewModels)
            {
                // For level tasks only the first list is checked, and only when it is in
                // ActiveView mode with nothing selected.
                if (item.ProjectElement == TaskObject.Level && !item.EnableTaskExecution &&
                    item.SelectableElementsLists.FirstOrDefault() is ElementViewModelSelectionList levels &&
                    !levels.SelectedFilteredElementViewModels.Any() && levels.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView)
                {
                    messages.Add((item.Name, $"Select at least 1 {Model.LanguageConverter.LanguageConverter.LevelString()}"));
                }
                else if (item.ProjectElement == TaskObject.Viewport && !item.EnableTaskExecution)
                {
                    // Viewport tasks check the first and the last list. If a task has only one
                    // list, both lookups return that same list, so an empty list yields the
                    // combined level and scope box hint.
                    ElementViewModelSelectionList? viewportLevels = item.SelectableElementsLists.FirstOrDefault() as ElementViewModelSelectionList;
                    ElementViewModelSelectionList? views = item.SelectableElementsLists.LastOrDefault() as ElementViewModelSelectionList;

                    if (viewportLevels != null &&
                        !viewportLevels.SelectedFilteredElementViewModels.Any() && viewportLevels.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView &&
                        views != null &&
                        !views.SelectedFilteredElementViewModels.Any() && views.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView)
                    {
                        messages.Add((item.Name, $"Select at least 1 {Model.LanguageConverter.LanguageConverter.LevelString()} and 1 {Model.LanguageConverter.LanguageConverter.ScopeBoxString()}"));
                    }
                    else
                    {
                        // Reached when both lists are not empty together. An empty first list
                        // gives the level hint. Otherwise an empty last list gives the scope box
                        // hint.
                        ElementViewModelSelectionList? scopeBoxes = item.SelectableElementsLists.FirstOrDefault() as ElementViewModelSelectionList;
                        if (scopeBoxes != null &&
                            !scopeBoxes.SelectedFilteredElementViewModels.Any() && scopeBoxes.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView)
                        {
                            messages.Add((item.Name, $"Select at least 1 {Model.LanguageConverter.LanguageConverter.LevelString()}"));
                        }
                        else
                        {
                            ElementViewModelSelectionList? levels2 = item.SelectableElementsLists.LastOrDefault() as ElementViewModelSelectionList;

                            if (levels2 != null &&
                                !levels2.SelectedFilteredElementViewModels.Any() && levels2.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView)
                            {
                                messages.Add((item.Name, $"Select at least 1 {Model.LanguageConverter.LanguageConverter.ScopeBoxString()}"));
                            }
                        }
                    }
                }
                else if (item.ProjectElement == TaskObject.Room && !item.EnableTaskExecution &&
                    item.SelectableElementsLists.FirstOrDefault() is ElementViewModelSelectionList rooms &&
                    !rooms.SelectedFilteredElementViewModels.Any() && rooms.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView)
                {
                    messages.Add((item.Name, $"Select at least 1 {Model.LanguageConverter.LanguageConverter.RoomString()}"));
                }
                else if (item.ProjectElement == TaskObject.Assembly && !item.EnableTaskExecution &&
                    item.SelectableElementsLists.FirstOrDefault() is ElementViewModelSelectionList assemblies &&
                    !assemblies.SelectedFilteredElementViewModels.Any() && assemblies.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView)
                {
                    messages.Add((item.Name, $"Select at least 1 {Model.LanguageConverter.LanguageConverter.Assembly()}"));
                }
                else if (item.Action == ItemAction.Filter && !item.EnableTaskExecution &&
                    item.SelectableElementsLists.FirstOrDefault() is ElementViewModelSelectionList firstFilteringList &&
                    !firstFilteringList.SelectedFilteredElementViewModels.Any() && firstFilteringList.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView &&
                    !this.IsListSatisfiedByPreviousTaskOutput(firstFilteringList, availableCategoryOutputs))
                {
                    string FilteringTypes = item.ActionObject == TaskObject.View ? "view" : "sheet";

                    messages.Add((item.Name, $"Select at least 1 {FilteringTypes}"));
                }
                else if (item.Action == ItemAction.Evaluate && !item.EnableTaskExecution &&
                    item.SelectableElementsLists.FirstOrDefault() is ElementViewModelSelectionList firstEvaluateList &&
                    !firstEvaluateList.SelectedFilteredElementViewModels.Any() && firstEvaluateList.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView &&
                    !this.IsListSatisfiedByPreviousTaskOutput(firstEvaluateList, availableCategoryOutputs))
                {
                    string evaluateTypes = item.ActionObject == TaskObject.View ? "view" : "sheet";

                    messages.Add((item.Name, $"Select at least 1 {evaluateTypes}"));
                }
                else if (item.Action == ItemAction.Transfer && !item.EnableTaskExecution)
                {
                    ElementViewModelSelectionList? views = item.SelectableElementsLists.FirstOrDefault() as ElementViewModelSelectionList;
                    ElementViewModelSelectionList? sheets = item.SelectableElementsLists.LastOrDefault() as ElementViewModelSelectionList;
                    if (views != null &&
                        !views.SelectedFilteredElementViewModels.Any() && views.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView &&
                        sheets != null &&
                        !sheets.SelectedFilteredElementViewModels.Any() && sheets.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView)
                    {
                        messages.Add((item.Name, $"Select at least 1 view and 1 sheet"));
                    }
                    else
                    {
                        ElementViewModelSelectionList? sheets2 = item.SelectableElementsLists.FirstOrDefault() as ElementViewModelSelectionList;
                        if (sheets2 != null &&
                            !sheets2.SelectedFilteredElementViewModels.Any() && sheets2.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView)
                        {
                            messages.Add((item.Name, $"Select at least 1 sheet"));
                        }
                        else
                        {
                            ElementViewModelSelectionList? views2 = item.SelectableElementsLists.LastOrDefault() as ElementViewModelSelectionList;
                            if (views2 != null &&
                                !views2.SelectedFilteredElementViewModels.Any() && views2.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView)
                            {
                                messages.Add((item.Name, $"Select at least 1 view"));
                            }
                        }
                    }
                }

                // Track what this task will produce (even if EnableTaskExecution is true),
                // so later tasks can be consumed without selecting something explicitly.
                this.TrackTaskOutputs(item, availableCategoryOutputs);
            }

            return messages;
        }

        /// <summary>
        /// Returns true only when the list has a category, is set to take elements from a previous
        /// task, and an earlier task already registered that category; a null category always gives
        /// false.
        /// </summary>
        private bool IsListSatisfiedByPreviousTaskOutput(ElementViewModelSelectionList list, Dictionary<int, bool> availableCategoryOutputs)
        {
            if (list.Category == null)
            {
                return false;
            }

            return list.ElementSelectionOptionSelected == ElementSelectionOption.ElementsPreviousTask &&
                   availableCategoryOutputs.ContainsKey(list.Category.ElementId);
        }

        /// <summary>
        /// Values in the dictionary are always true; only the keys matter. For example, a task
        /// whose action object is Sheet registers EnumToIntConverter.SheetCategoryEnum, while one
        /// whose action object maps to -1 registers nothing for its action.
        /// </summary>
        private void TrackTaskOutputs(CYROREXTaskViewModel taskInBundle, Dictionary<int, bool> availableCategoryOutputs)
        {
            // Inputs selected in this bundle (anything not taken from a previous task) can serve as candidates for later "Previous Task Output".
            foreach (ElementViewModelSelectionList selectionList in taskInBundle.SelectableElementsLists.OfType<ElementViewModelSelectionList>())
            {
                if (selectionList.Category == null)
                {
                    continue;
                }

                // Lists that take elements from a previous task consume their category rather than
                // supply it, so they add nothing.
                if (selectionList.ElementSelectionOptionSelected != ElementSelectionOption.ElementsPreviousTask)
                {
                    int categoryId = selectionList.Category.ElementId;
                    if (!availableCategoryOutputs.ContainsKey(categoryId))
                    {
                        availableCategoryOutputs.Add(categoryId, true);
                    }
                }
            }

            int actionCategoryId = this.ActionObjectToCategoryIdConverter(taskInBundle.Task.ActionObject);
            if (actionCategoryId == -1 || availableCategoryOutputs.ContainsKey(actionCategoryId))
            {
                return;
            }

            availableCategoryOutputs.Add(actionCategoryId, true);
        }

        /// <summary>
        /// The hints are rebuilt for every change, moves included. A move adds no tasks, and
        /// MoveTaskInBundle refreshes the run state itself.
        /// </summary>
        private void OnTaskViewModelsCollectionChanged(object? _, NotifyCollectionChangedEventArgs e)
        {
            this.MessageBundleRunExecution = this.SetTaskRunToolTip();

            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                return;
            }

            // On a removal or reset NewItems is null, so an empty list is passed. No task then
            // counts as new, and SetDefaultSettings only resets previous-task lists that lost
            // their provider.
            this.SetDefaultSettings(e.NewItems == null
                ? new List<CYROREXTaskViewModel>() : e.NewItems.OfType<CYROREXTaskViewModel>().ToList());

            if(e.NewItems == null)
            {
                return;
            }

            // New tasks are subscribed only after their defaults are set, so option changes
            // SetDefaultSettings makes on them reach no handler from this class.
            this.SubscribeToChanges(e.NewItems.OfType<CYROREXTaskViewModel>().ToList());
        }

        /// <summary>
        /// IndexOf gives -1 for a task not in the bundle, and moving the first task up or the last
        /// one down gives an out-of-range target; each case returns without change. For example,
        /// moving index 0 up gives newIndex -1 and stops.
        /// </summary>
        public void MoveTaskInBundle(CYROREXTaskViewModel cyrorexTaskViewModel, bool moveUp)
        {
            int currentIndex = this.TaskViewModels.IndexOf(cyrorexTaskViewModel);
            int newIndex = moveUp ? currentIndex - 1 : currentIndex + 1;

            if (currentIndex < 0 || newIndex < 0 || newIndex >= this.TaskViewModels.Count)
            {
                return;
            }

            // Keep the grouping order (TaskViewModels) as the single source of truth.
            this.TaskViewModels.Move(currentIndex, newIndex);

            // Move raises only the hint rebuild in the collection handler, so the new order is
            // written to the model and the run state is recomputed here, since availability
            // depends on order.
            this.SyncBundle();
            this.RefreshEnableBundleExecution();
        }
        
        /// <summary>
        /// Attaches to the task's current lists and to its list collection. When lists are added or
        /// removed, the run state is recomputed, and any added lists are subscribed.
        /// </summary>
        private void SubscribeToChanges(List<CYROREXTaskViewModel> cyrorexTaskViewModels)
        {
            // Attach to every element selection lists in the task list
            foreach (CYROREXTaskViewModel cyrorexTaskViewModel in cyrorexTaskViewModels)
            {
                this.SubscribeToChanges(cyrorexTaskViewModel.SelectableElementsLists.OfType<ElementViewModelSelectionList>().ToList());

                cyrorexTaskViewModel.SelectableElementsLists.CollectionChanged += (_, e) =>
                {
                    // Attach also to changes in the element selection lists
                    this.RefreshEnableBundleExecution();
                    if (e.NewItems == null)
                    {
                        return;
                    }

                    this.SubscribeToChanges(e.NewItems.OfType<ElementViewModelSelectionList>().ToList());
                };
            }
        }
        
        /// <summary>
        /// Only a change of ElementSelectionOptionSelected triggers the refresh from here; every
        /// other property change on the list is ignored by this handler.
        /// </summary>
        private void SubscribeToChanges(List<ElementViewModelSelectionList> lists)
        {
            foreach (ElementViewModelSelectionList elementViewModelSelectionList in lists)
            {
                elementViewModelSelectionList.PropertyChanged += (_, e) =>
                {
                    // Whenever the element selection list setting changes
                    // Possible selection settings are: Activeview, Previous Task Output, Categories View List
                    if (e.PropertyName != nameof(elementViewModelSelectionList.ElementSelectionOptionSelected))
                    {
                        return;
                    }

                    this.RefreshEnableBundleExecution();
                };
            }
        }

        #endregion

        /// <summary>
        /// Walks tasks in order with the same availability rules as the refresh. A previous-task
        /// list with no earlier provider is reset to ActiveView, but its category is not
        /// registered. The first own-input list of a category registers it. A later own-input list
        /// of that category is switched to previous-task only if its task is among the new ones.
        /// Example: duplicating a task whose list uses category X inserts the copy below the
        /// original, so the copy's X list becomes previous-task. The action category is registered
        /// as well, including -1.
        /// </summary>
        private void SetDefaultSettings(List<CYROREXTaskViewModel> newCYROREXTaskViewModels)
        {
            Dictionary<int, List<string>> availableCategorySelection = new();

            foreach (var task in this.TaskViewModels)
            {
                // add categoryIds from elementViewModelSelectionList
                foreach (ElementViewModelSelectionList elementViewModelSelectionList in task.SelectableElementsLists.OfType<ElementViewModelSelectionList>().ToList())
                {
                    // Like RefreshEnableBundleExecution, lists without a category are skipped.
                    if (elementViewModelSelectionList.Category == null)
                    {
                        continue;
                    }

                    int currentCategoryId = elementViewModelSelectionList.Category.ElementId;
                    if (elementViewModelSelectionList.ElementSelectionOptionSelected == ElementSelectionOption.ElementsPreviousTask)
                    {
                        if (!availableCategorySelection.ContainsKey(currentCategoryId))
                        {
                            elementViewModelSelectionList.ElementSelectionOptionSelected = ElementSelectionOption.ActiveView;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!availableCategorySelection.ContainsKey(currentCategoryId))
                        {
                            availableCategorySelection.Add(currentCategoryId, new List<string>());
                        }
                        else
                        {
                            if (newCYROREXTaskViewModels.Contains(task))
                            {
                                elementViewModelSelectionList.ElementSelectionOptionSelected = ElementSelectionOption.ElementsPreviousTask;
                            }
                        }
                    }
                }

                // Add actionObject as possible outputId
                int actionOutputCategoryId = this.ActionObjectToCategoryIdConverter(task.Task.ActionObject);
                if (!availableCategorySelection.ContainsKey(actionOutputCategoryId))
                {
                    availableCategorySelection.Add(actionOutputCategoryId, new List<string>());
                }
            }
        }

        /// <summary>
        /// Unlike SetDefaultSettings, this applies to every task. An ActiveView list whose category
        /// an earlier task already provides is switched to previous-task even if it has elements
        /// selected. A list with some other option is neither changed nor registered. The hints are
        /// rebuilt at the end.
        /// </summary>
        public void SetElementSelectionOptionSetting()
        {
            Dictionary<int, List<string>> availableCategorySelection = new();

            foreach (var task in this.TaskViewModels)
            {
                // add categoryIds from elementViewModelSelectionList
                foreach (ElementViewModelSelectionList elementViewModelSelectionList in task.SelectableElementsLists.OfType<ElementViewModelSelectionList>().ToList())
                {
                    if (elementViewModelSelectionList.Category == null)
                    {
                        continue;
                    }

                    int currentCategoryId = elementViewModelSelectionList.Category.ElementId;

                    // Fix invalid state: if the category wasn't produced earlier (e.g., newly inserted task after a category has been used)
                    // the UI can still retain the old "Previous Task Output" selection which breaks the Run button.
                    if (elementViewModelSelectionList.ElementSelectionOptionSelected == ElementSelectionOption.ElementsPreviousTask &&
                        !availableCategorySelection.ContainsKey(currentCategoryId))
                    {
                        elementViewModelSelectionList.ElementSelectionOptionSelected = ElementSelectionOption.ActiveView;
                        // Registering the category right after the reset makes this list the
                        // first provider, and the ActiveView check below is skipped, so it stays
                        // ActiveView.
                        availableCategorySelection.Add(currentCategoryId, new List<string>());
                    }
                    else if (elementViewModelSelectionList.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView)
                    {
                        if (availableCategorySelection.ContainsKey(currentCategoryId))
                        {
                            elementViewModelSelectionList.ElementSelectionOptionSelected = ElementSelectionOption.ElementsPreviousTask;
                        }
                        else
                        {
                            availableCategorySelection.Add(currentCategoryId, new List<string>());
                        }
                    }
                }

                // Add actionObject as possible outputId
                int actionOutputCategoryId = this.ActionObjectToCategoryIdConverter(task.Task.ActionObject);
                if (!availableCategorySelection.ContainsKey(actionOutputCategoryId))
                {
                    availableCategorySelection.Add(actionOutputCategoryId, new List<string>());
                }
            }

            this.MessageBundleRunExecution = this.SetTaskRunToolTip();
        }

        /// <summary>
        /// Plan and View map to the same fixed category id and Sheet to the converter's sheet
        /// constant. Every other action object gives -1, which callers treat as producing no
        /// category.
        /// </summary>
        private int ActionObjectToCategoryIdConverter(TaskObject actionObject)
        {

            switch (actionObject)
            {
                case TaskObject.Plan:
                case TaskObject.View:
                    return -2000279;
                case TaskObject.Sheet:
                    return EnumToIntConverter.SheetCategoryEnum;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Walks tasks in order and stops at the first blocking list: one taking previous-task
        /// elements whose category no earlier task provides, or one in ActiveView mode with nothing
        /// selected. Hidden lists and lists without a category name are skipped. Example: if task 1
        /// selects two elements of category X and task 2 takes X from a previous task, execution is
        /// enabled. If task 2 is moved above task 1, its X list has no provider and execution is
        /// disabled.
        /// </summary>
        public void RefreshEnableBundleExecution()
        {
            Dictionary<int, List<string>> availableCategorySelection = new();

            DebugLogger.Log($"RefreshEnableBundleExecution called");

            // add categoryIds from elementViewModelSelectionList
            foreach (var task in this.TaskViewModels)
            {
                foreach (ElementViewModelSelectionList elementViewModelSelectionList in task.SelectableElementsLists.OfType<ElementViewModelSelectionList>())
                {
                    if (!elementViewModelSelectionList.IsListVisible || elementViewModelSelectionList.Category?.Name == null)
                    {
                        continue;
                    }

                    int currentCategoryId = elementViewModelSelectionList.Category.ElementId;

                    // List categories from the list view
                    if (elementViewModelSelectionList.ElementSelectionOptionSelected == ElementSelectionOption.ElementsPreviousTask)
                    {
                        if (availableCategorySelection.ContainsKey(currentCategoryId))
                        {
                            continue;
                        }
                        else
                        {
                            // The flag is set before the hints are rebuilt, because
                            // SetTaskRunToolTip reads it to decide what to return.
                            this.EnableBundleExecution = false;
                            this.MessageBundleRunExecution = this.SetTaskRunToolTip();
                            return;
                        }
                    }
                    else if (elementViewModelSelectionList.ElementSelectionOptionSelected == ElementSelectionOption.ActiveView
                        && elementViewModelSelectionList.IsListVisible
                        && !elementViewModelSelectionList.SelectedFilteredElementViewModels.Any())
                    {
                        this.EnableBundleExecution = false;
                        this.MessageBundleRunExecution = this.SetTaskRunToolTip();
                        return;
                    }

                    // Own-input lists in any option other than previous-task register their
                    // category for later tasks.
                    if(!availableCategorySelection.ContainsKey(currentCategoryId))
                    {
                        availableCategorySelection.Add(currentCategoryId, new List<string>());
                    }
                }

                // Add actionObject as possible outputId
                int actionOutputCategoryId = this.ActionObjectToCategoryIdConverter(task.Task.ActionObject);
                if (!availableCategorySelection.ContainsKey(actionOutputCategoryId))
                {
                    availableCategorySelection.Add(actionOutputCategoryId, new List<string>());
                }
            }

            this.EnableBundleExecution = true;
            this.MessageBundleRunExecution = this.SetTaskRunToolTip();
            return;
        }

        public void RemoveTaskFromBundle(CYROREXTaskViewModel cyrorexTaskViewModel)
        {
            try
            {
                // The removal raises CollectionChanged first (hint rebuild and option defaults).
                // If the task is not in the bundle, Remove changes nothing and the success entry
                // is still logged.
                this.TaskViewModels.Remove(cyrorexTaskViewModel);
                CYROREXLogger.Log(new AppLog() { Status = Status.Success, AppAction = AppAction.TaskRemovedFromBundle, Name = cyrorexTaskViewModel.Name });
                this.RefreshEnableBundleExecution();
            }
            catch (Exception ex)
            {
                // Failures here, including ones thrown from the collection handlers, are logged
                // and not rethrown.
                CYROREXLogger.Log(new AppLog() { Status = Status.Failed, AppAction = AppAction.TaskRemovedFromBundle, Notes = ex.ToString() });
            }
        }

        public void DuplicateTaskInsideBundle(CYROREXTaskViewModel cyrorexTaskViewModel)
        {
            try
            {
                // The copy is wired as a bundle member and given its settings before insertion, so
                // the CollectionChanged handler that insertion raises sees the copied options.
                CYROREXTaskViewModel cyrorexDuplicatedTaskViewModel = ItemInventoryControlViewModel.Instance.DuplicateCYROREXTaskViewModel(cyrorexTaskViewModel);

                cyrorexDuplicatedTaskViewModel.IsPartOfBundle = true;
                cyrorexDuplicatedTaskViewModel.UpdateBundleEnableExecution = this.RefreshEnableBundleExecution;

                cyrorexDuplicatedTaskViewModel.CopySettings(cyrorexTaskViewModel);

                // insert below the cyrorexTaskViewModel
                int insertAt = this.TaskViewModels.IndexOf(cyrorexTaskViewModel);
                if (insertAt < 0)
                {
                    this.TaskViewModels.Add(cyrorexDuplicatedTaskViewModel);
                }
                else
                {
                    // Inserting right below the original means the copy's ActiveView lists share
                    // categories with an earlier task, so SetDefaultSettings switches them to
                    // previous-task.
                    this.TaskViewModels.Insert(insertAt + 1, cyrorexDuplicatedTaskViewModel);
                }

                CYROREXLogger.Log(new AppLog() { Status = Status.Success, AppAction = AppAction.TaskDuplicatedInsideBundle, Name = cyrorexDuplicatedTaskViewModel.Name });
                this.RefreshEnableBundleExecution();
            }
            catch (Exception ex)
            {
                CYROREXLogger.Log(new AppLog() { Status = Status.Failed, AppAction = AppAction.TaskDuplicatedInsideBundle, Name = cyrorexTaskViewModel.Name });
                // Besides the failure log, the error message and stack trace are posted to
                // analytics; nothing is rethrown.
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(nameof(EventName.ErrorCYROREX), AnalyticsEventStatus.Failed, new List<AnalyticsEventParam>() { new AnalyticsEventParam(nameof(EventProperty.ErrorMessage), AnalyticsHelper.TrimErrorAndGetLine("df24:" + ex.Message + ex.StackTrace)) }, true, false);
            }
        }

        /// <summary>
        /// Copies the inherited name, description and tab host and the current task order into the
        /// model. Within this class only MoveTaskInBundle calls it.
        /// </summary>
        public void SyncBundle()
        {
            this.Bundle.Name = this.Name;
            this.Bundle.Description = this.Description;
            this.Bundle.TabHost = this.TabHost;
            this.Bundle.Tasks = this.TaskViewModels.Select(x => x.Task).ToList();
        }
    }
}
