/*
 * Keeps one shared list of task and bundle view models, together with the operations that add to
 * it, copy it, bundle it, export it and clear it. Every task view model is built by
 * CreateCYROREXTaskViewModel, which rebuilds element selection lists, saved options, filters and
 * settings from a stored CYROREXTask; adding, creating, duplicating and bundling all reach it.
 * Export and save call SyncCurrentTasks first, so each view model writes its edits into its task
 * before the results are split into tasks and bundles. The selected action, object and reference
 * form a cascade for the creation pickers. RefreshCYROREXTaskViewModels mirrors element additions,
 * changes and removals into the RevitStateViewModel collections.
 */
#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
#pragma warning disable CS8604 // Possible null reference argument for parameter 'key' in 'bool Dictionary<string, string>.ContainsKey(string key)'.
#pragma warning disable CS8602 // Dereference of a possibly null reference.
#pragma warning disable CS8073 // The result of the expression is always the same since a value of this type is never equal to 'null'
#pragma warning disable CS8603 // Possible null reference return.
#pragma warning disable CS8603 // Possible null reference return.
#pragma warning disable CS8603 // Possible null reference return.

using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.JSON;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Settings.Dimension;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Model.Utilities;
using EvraVio.CYROREX.UI.ViewModel.ItemUserControls;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.Selection;
using EvraVio.CYROREX.UI.ViewModel.State;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;


namespace EvraVio.CYROREX.UI.ViewModel
{
    /// <summary>
    /// GetAllItemsForExport and UnselectAllTasksAndBundles read the item list through Instance
    /// rather than this, so they act on the singleton's items even when called on another instance
    /// of the class.
    /// </summary>
    public class ItemInventoryControlViewModel: BaseViewModel
    {
        #region Static variables
        /// <summary>
        /// The singleton instance.
        /// </summary>
        private static ItemInventoryControlViewModel instance =
            new ItemInventoryControlViewModel();
        #endregion

        #region Instance properties

        public static ItemInventoryControlViewModel Instance => instance;

        /// <summary>
        /// Holds top-level items only: loose tasks and bundles. Tasks inside a bundle live in that
        /// bundle's TaskViewModels, not here. That is why SyncCurrentTasks and
        /// UnselectAllTasksAndBundles expand bundles themselves, and why DuplicateCYROREXTask
        /// cannot find a task that sits inside a bundle.
        /// </summary>
        public ObservableCollection<CYROREXItemViewModel> CurrentCYROREXItemViewModels = new ObservableCollection<CYROREXItemViewModel>();
        /// <summary>
        /// Builds new groups keyed by each item's Action on every read. A bound view therefore sees
        /// a changed search or list only when it reads the property again.
        /// </summary>
        public ObservableCollection<IGrouping<ItemAction, CYROREXItemViewModel>> Groups
        {
            get
            {
                // The filter applies only while SearchIsToggle is true and SearchText is not
                // empty. It matches case-insensitively by uppercasing both sides: SearchText "dup"
                // matches a task named "Duplicate Views", because "DUPLICATE VIEWS" contains
                // "DUP".
                if (SearchIsToggle && !string.IsNullOrEmpty(SearchText))
                {
                    return CurrentCYROREXItemViewModels.Where(x => x.Name.ToUpper().Contains(SearchText.ToUpper())).GroupBy(x => x.Action).ToObservableCollection();
                }
                return CurrentCYROREXItemViewModels.GroupBy(x => x.Action).ToObservableCollection();
            }

        }
        public CYROREXItemList LibraryOfCYROREXTasks { get; set; }
        public bool SearchIsToggle { get; set; }

        public ObservableCollection<ItemActions> ActiveItemActions
        {
            get => _ActiveItemActions;
            set
            {
                _ActiveItemActions = value;
            }
        }
        public ObservableCollection<TaskObjects> ActiveTaskObjects
        {
            get => _ActiveTaskObjects;
            set
            {
                _ActiveTaskObjects = value;
            }
        }

        public ObservableCollection<TaskReference> ActiveTaskReferences
        {
            get => _ActiveTaskReferences;
            set
            {
                _ActiveTaskReferences = value;
            }
        }

        /// <summary>
        /// First level of the creation picker cascade. Choosing an action replaces
        /// ActiveTaskObjects with that action's objects. Choosing null, or an action with no object
        /// list, stores the selection but keeps the previous ActiveTaskObjects. The selected object
        /// and reference are not reset here.
        /// </summary>
        public ItemActions SelectedItemAction
        {
            get => _SelectedItemAction;
            set
            {
                _SelectedItemAction = value;
                if (_SelectedItemAction == null)
                {
                    return;
                }
                if (_SelectedItemAction.ActiveTaskObjects == null)
                {
                    return;
                }
                // A new collection is built from the list, so adding to or removing from
                // ActiveTaskObjects leaves the ItemActions definition's own list as it was.
                ActiveTaskObjects = new ObservableCollection<TaskObjects>(_SelectedItemAction.ActiveTaskObjects);
            }
        }
        /// <summary>
        /// Second level of the cascade. Choosing an object replaces ActiveTaskReferences with that
        /// object's references. Null, or an object with no reference list, leaves the old reference
        /// list in place.
        /// </summary>
        public TaskObjects SelectedTaskObject
        {
            get => _SelectedTaskObject;
            set
            {
                _SelectedTaskObject = value;
                if (_SelectedTaskObject == null)
                {
                    return;
                }
                if (_SelectedTaskObject.ActiveTaskReferences == null)
                {
                    return;
                }
                ActiveTaskReferences = new ObservableCollection<TaskReference>(_SelectedTaskObject.ActiveTaskReferences);
            }
        }
        /// <summary>
        /// Last level of the cascade. It is only stored and nothing else is updated from it.
        /// </summary>
        public TaskReference SelectedTaskReference
        {
            get => _SelectedTaskReference;
            set
            {
                _SelectedTaskReference = value;
            }
        }

        /// <summary>
        /// Builds a fresh tree each time it is called: actions, the objects each action accepts,
        /// and the references each object accepts. The method only returns the tree and does not
        /// store it. For example, Create then Sheet offers Selection, ScopeBox, Level, None and
        /// ScheduleSheetInstance, while Archive then Sheet offers only None. Display names come
        /// from the enum text, except for the spot and annotation actions, which carry spaced
        /// labels.
        /// </summary>
        public ObservableCollection<ItemActions> SetAvailableTaskCreationActionsObjects()
        {
            return new ObservableCollection<ItemActions>
            {
                new ItemActions {
                    // Create offers three objects. View and Sheet share the same five references,
                    // and Schedule offers only None.
                    ItemAction = ItemAction.Create,
                    ActiveTaskObjects = new List<TaskObjects>
                    {
                        new TaskObjects
                        {
                            TaskObject = TaskObject.View,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                 new TaskReference { TaskProjectEle = TaskObject.Selection, TaskRefName = TaskObject.Selection.ToString()},
                                 new TaskReference { TaskProjectEle = TaskObject.ScopeBox, TaskRefName = TaskObject.ScopeBox.ToString()},
                                 new TaskReference { TaskProjectEle = TaskObject.Level, TaskRefName = TaskObject.Level.ToString()},
                                 new TaskReference { TaskProjectEle = TaskObject.None, TaskRefName = TaskObject.None.ToString()},
                                 new TaskReference { TaskProjectEle = TaskObject.ScheduleSheetInstance, TaskRefName = TaskObject.ScheduleSheetInstance.ToString()},
                            },
                            TaskObjectName = TaskObject.View.ToString()
                        },
                        new TaskObjects
                        {
                            TaskObject = TaskObject.Sheet,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                 new TaskReference { TaskProjectEle = TaskObject.Selection, TaskRefName = TaskObject.Selection.ToString()},
                                 new TaskReference { TaskProjectEle = TaskObject.ScopeBox, TaskRefName = TaskObject.ScopeBox.ToString()},
                                 new TaskReference { TaskProjectEle = TaskObject.Level, TaskRefName = TaskObject.Level.ToString()},
                                 new TaskReference { TaskProjectEle = TaskObject.None, TaskRefName = TaskObject.None.ToString()},
                                 new TaskReference { TaskProjectEle = TaskObject.ScheduleSheetInstance, TaskRefName = TaskObject.ScheduleSheetInstance.ToString()},
                            },
                            TaskObjectName = TaskObject.Sheet.ToString()
                        },
                        new TaskObjects 
                        {
                            TaskObject = TaskObject.Schedule,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                new TaskReference { TaskProjectEle = TaskObject.None, TaskRefName = TaskObject.None.ToString()},

                            },
                            TaskObjectName = TaskObject.Schedule.ToString()

                        },
                       

                    },
                    ItemActionName = ItemAction.Create.ToString()
                },
                new ItemActions { 
                        ItemAction = ItemAction.Archive,
                    ActiveTaskObjects = new List<TaskObjects>
                    {
                        new TaskObjects
                        {
                            // Archive, like Delete below, accepts View and Sheet, each with None
                            // as its only reference.
                            TaskObject = TaskObject.View,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                 new TaskReference { TaskProjectEle = TaskObject.None, TaskRefName = TaskObject.None.ToString()},

                            },
                            TaskObjectName = TaskObject.View.ToString()
                        },
                        new TaskObjects
                        {
                            TaskObject = TaskObject.Sheet,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                 new TaskReference { TaskProjectEle = TaskObject.None, TaskRefName = TaskObject.None.ToString()},

                            },
                            TaskObjectName = TaskObject.Sheet.ToString()
                        }

                    },
                    ItemActionName = ItemAction.Archive.ToString()
                },
                new ItemActions {
                    ItemAction = ItemAction.Delete,
                    ActiveTaskObjects = new List<TaskObjects>
                    {
                        new TaskObjects
                        {
                            TaskObject = TaskObject.View,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                 new TaskReference { TaskProjectEle = TaskObject.None, TaskRefName = TaskObject.None.ToString()},

                            },
                            TaskObjectName = TaskObject.View.ToString()
                        },
                        new TaskObjects
                        {
                            TaskObject = TaskObject.Sheet,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                 new TaskReference { TaskProjectEle = TaskObject.None, TaskRefName = TaskObject.None.ToString()},

                            },
                            TaskObjectName = TaskObject.Sheet.ToString()
                        }

                    },
                    ItemActionName = ItemAction.Delete.ToString()
                },
                new ItemActions {
                        ItemAction = ItemAction.Duplicate,
                    ActiveTaskObjects = new List<TaskObjects>
                    {
                        new TaskObjects
                        {
                            // Duplicate applies only to sheets, and Viewport is its single
                            // reference.
                            TaskObject = TaskObject.Sheet,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                 new TaskReference { TaskProjectEle = TaskObject.Viewport, TaskRefName = TaskObject.Viewport.ToString()},

                            },
                            TaskObjectName = TaskObject.Sheet.ToString()
                        }

                    },
                    ItemActionName = ItemAction.Duplicate.ToString()
                },  new ItemActions {
                        ItemAction = ItemAction.Tag,
                    ActiveTaskObjects = new List<TaskObjects>
                    {
                        new TaskObjects
                        {
                            // Tag works on views and uses Sheet as its reference, reusing the
                            // TaskObject enum for the reference kind.
                            TaskObject = TaskObject.View,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                 new TaskReference { TaskProjectEle = TaskObject.Sheet, TaskRefName = TaskObject.Sheet.ToString()},

                            },
                            TaskObjectName = TaskObject.View.ToString()
                        }

                    },
                    ItemActionName = ItemAction.Tag.ToString()
                },
                     new ItemActions {
                    ItemAction = ItemAction.SpotElevation,
                    ActiveTaskObjects = new List<TaskObjects>
                    {
                        new TaskObjects
                        {
                            // This action and the two after it each work on View with None only.
                            // Their ItemActionName values are literal labels with spaces rather
                            // than the enum text.
                            TaskObject = TaskObject.View,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                 new TaskReference { TaskProjectEle = TaskObject.None, TaskRefName = TaskObject.None.ToString()},

                            },
                            TaskObjectName = TaskObject.View.ToString()
                        }

                    },
                    ItemActionName = "Spot Elevation"
                },
                     new ItemActions {
                    ItemAction = ItemAction.SpotCoordinate,
                    ActiveTaskObjects = new List<TaskObjects>
                    {
                        new TaskObjects
                        {
                            TaskObject = TaskObject.View,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                 new TaskReference { TaskProjectEle = TaskObject.None, TaskRefName = TaskObject.None.ToString()},

                            },
                            TaskObjectName = TaskObject.View.ToString()
                        }

                    },
                    ItemActionName = "Spot Coordinate"
                },
                     new ItemActions {
                    ItemAction = ItemAction.SmartAnnotate,
                    ActiveTaskObjects = new List<TaskObjects>
                    {
                        new TaskObjects
                        {
                            TaskObject = TaskObject.View,
                            ActiveTaskReferences = new List<TaskReference>
                            {
                                 new TaskReference { TaskProjectEle = TaskObject.None, TaskRefName = TaskObject.None.ToString()},

                            },
                            TaskObjectName = TaskObject.View.ToString()
                        }

                    },
                    ItemActionName = "Smart Annotation"
                },      
            };
        }
        /// <summary>
        /// Exports only the items in SelectedTasksBundleForExport, logs how many there are, and
        /// splits them into tasks and bundles for a CYROREXItemList. On any exception it logs the
        /// failure, posts an analytics event and returns null, so callers must check the result.
        /// </summary>
        public CYROREXItemList ExportItems()
        {//export selected
            try
            {
                // GetAllItemsForExport syncs every task view model first, so the exported tasks
                // carry the latest edits made in the view models.
                var items = GetAllItemsForExport(true);
                // The count covers tasks and bundles together. Two loose tasks plus one bundle of
                // five tasks is reported as 3.
                CYROREXLogger.Log(new AppLog
                {
                    Status = Status.Success,
                    AppAction = AppAction.TaskExport,
                    Name = $"{items.Count} Bundles/Tasks Were Exported"
                });
                // OfType splits the mixed list by runtime type. Tasks keep their order among
                // themselves, and so do bundles, but how the two kinds were interleaved is lost.
                return new CYROREXItemList(items.OfType<CYROREXTask>().Cast<CYROREXTask>().ToList(), items.OfType<CYROREXBundle>().ToList());
            }
            catch (Exception ex)
            {
                CYROREXLogger.Log(new AppLog
                {
                    Status = Status.Failed,
                    AppAction = AppAction.TaskExport,
                    Notes = ex.ToString()
                });
                // Each catch block in this class puts a different short prefix in front of the
                // error text. The prefix shows in the analytics message which method failed, and
                // AnalyticsHelper trims the text.
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                   EventName.ErrorCYROREX.ToString(),
                   AnalyticsEventStatus.Failed,
                   new List<AnalyticsEventParam> {
                                new AnalyticsEventParam(
                                   EventProperty.ErrorMessage.ToString(),
                                   AnalyticsHelper.TrimErrorAndGetLine("df15:"+ex.Message+ex.StackTrace)
                                   )
                   },
                   updateViewCount: true);
            }
#pragma warning disable CS8603 // Possible null reference return.
            return null;
#pragma warning restore CS8603 // Possible null reference return.
        }

        /// <summary>
        /// Turns a JSON string into a CYROREXItemList using three custom converters for task
        /// settings, naming units and dimension category settings. It builds model objects only: to
        /// appear in the list, each task or bundle still has to pass through AddCYROREXTask or
        /// AddCYROREXBundle. Exceptions from Json.NET are not caught here.
        /// </summary>
        public static CYROREXItemList ImportItems(string taskString)
        {
            return JsonConvert.DeserializeObject<CYROREXItemList>(
                taskString,
                    new CYROREXTaskSettingsJsonConverter(),
                    new NamingUnitJsonConverter(),
                    new BaseDimensionCategorySettingJsonConverter());
        }

        /// <summary>
        /// Returns model objects, not view models. Loose tasks come first, as the CYROREXTask each
        /// view model holds. Each bundle follows as a new CYROREXBundle wrapping the tasks of its
        /// task view models. With onlySelected true, only the export selection is used; otherwise
        /// the whole list is used.
        /// </summary>
        public List<CYROREXItem> GetAllItemsForExport(bool onlySelected = false)
        {
            // The sync runs over the whole list even when only a selection is exported. Every
            // task's model is therefore refreshed from its view model before any task is read
            // below.
            SyncCurrentTasks(ItemInventoryControlViewModel.Instance.CurrentCYROREXItemViewModels);

            // Both sources are copied with ToList, so changes to the selection or the list during
            // the export do not affect this pass.
            List<CYROREXItemViewModel> itemsToUse = onlySelected ? ItemInventoryControlViewModel.Instance.SelectedTasksBundleForExport.ToList() : ItemInventoryControlViewModel.Instance.CurrentCYROREXItemViewModels.ToList();

            // Create a new list to hold all CYROREXItemViewModel instances (including tasks inside bundles)
            List<CYROREXItem> allExportedItems = new List<CYROREXItem>();

            // Add the CYROREXTask objects from CYROREXTaskViewModels to the allExportedItems list
            allExportedItems.AddRange(itemsToUse.OfType<CYROREXTaskViewModel>().Select(vm => vm.Task).ToList());

            // Iterate through CYROREXItemViewModels and add CYROREXBundle objects to the allExportedItems list
            foreach (var currentItemViewModel in itemsToUse.OfType<CYROREXBundleViewModel>())
            {
                // A new bundle object is built instead of reusing currentItemViewModel.Bundle.
                // Name, description, tab and task list come from the view model; only the icon is
                // taken from the stored bundle.
                allExportedItems.Add(
                    new CYROREXBundle(currentItemViewModel.Bundle.IconPathBase64, currentItemViewModel.TaskViewModels.Select(vm => vm.Task).ToList())
                    {
                        Name = currentItemViewModel.Name,
                        Description = currentItemViewModel.Description,
                        TabHost = currentItemViewModel.TabHost
                    });
            }

            return allExportedItems;
        }

        /// <summary>
        /// Expands the given list into all of its task view models, loose ones and those inside
        /// bundles, and calls SyncTask on each. Bundles themselves are not synced, only their
        /// tasks. It has to run before any CYROREXTask is read from a view model, which is why
        /// export, bundle creation and duplication start with a sync.
        /// </summary>
        public void SyncCurrentTasks(ObservableCollection<CYROREXItemViewModel> currentCYROREXItemViewModels)
        {
            var singleTasks = currentCYROREXItemViewModels
                                            .Where(vm => vm is CYROREXTaskViewModel)
                                            .Cast<CYROREXTaskViewModel>()
                                            .ToList();

            var bundles = currentCYROREXItemViewModels
                                            .Where(vm => vm is CYROREXBundleViewModel)
                                            .Cast<CYROREXBundleViewModel>()
                                            .ToList();

            // Bundles are expanded one level, through TaskViewModels, and their tasks come after
            // the loose ones.
            singleTasks.AddRange(bundles.SelectMany(vm => vm.TaskViewModels));

            foreach (var taskVm in singleTasks)
            {
                taskVm.SyncTask();
            }
        }

        /// <summary>
        /// Builds a bundle from copies of the selected tasks, so the selected view models stay in
        /// the list. The new bundle is named NewBundleName, gets an empty description, is appended
        /// to the list and is selected. If anything throws, the method logs, posts to analytics and
        /// returns null.
        /// </summary>
        public CYROREXBundleViewModel CreateNewBundle(List<CYROREXTaskViewModel> selectedCYROREXTaskViewModels, string tabName = "")
        {
            
            try
            {
                // Sync and duplicate the selected task VMs
                SyncCurrentTasks(CurrentCYROREXItemViewModels);
                var taskVMs = new List<CYROREXTaskViewModel>();
                foreach (var task in selectedCYROREXTaskViewModels)
                {
                    // DuplicateCYROREXTaskViewModel rebuilds the copy from the freshly synced
                    // model, then CopySettings applies the source view model's settings to the
                    // copy as well.
                    var taskVM = DuplicateCYROREXTaskViewModel(task);
                    taskVM.CopySettings(task);
                        
                    taskVMs.Add(taskVM);
                }

                // Create the CYROREXBundle using the duplicated taskVMs and add it to the CurrentCYROREXItemViewModels
                CYROREXBundleViewModel newCYROREXBundle = new CYROREXBundleViewModel(
                    new CYROREXBundle(
                        IconHelper.GetBase64IconBasedOnTask(ItemAction.Bundle, TaskObject.View)
                        
                        , taskVMs.Select(x => x.Task).ToList()
                    )
                    { Name = NewBundleName, Description = "" } ,taskVMs
                );

                // The object initializer above set these values on the CYROREXBundle model; here
                // the same values are set on the view model.
                newCYROREXBundle.Name = NewBundleName;
                newCYROREXBundle.Description = "";
                // When the tab is named "All", TabHost is not assigned. Any other value, including
                // the empty default argument, is assigned. For example, tabName "Sheets" gives the
                // bundle TabHost "Sheets".
                if (tabName != "All")
                {
                    newCYROREXBundle.TabHost = tabName;
                }
                newCYROREXBundle.SetElementSelectionOptionSetting();
                CurrentCYROREXItemViewModels.Add(newCYROREXBundle);
                // The bundle is selected only after it is in the list. Other items' selections are
                // not cleared here, unlike in DuplicateCYROREXTask.
                newCYROREXBundle.IsSelected = true;

                CYROREXLogger.Log(new AppLog
                {
                    Status = Status.Success,
                    AppAction = AppAction.BundleCreated,
                    Name = newCYROREXBundle.Name
                });
                return newCYROREXBundle;
            }
            catch (Exception ex)
            {
                CYROREXLogger.Log(new AppLog
                {
                    Status = Status.Failed,
                    AppAction = AppAction.BundleCreated,
                    Notes = ex.ToString()
                });
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                   EventName.ErrorCYROREX.ToString(),
                   AnalyticsEventStatus.Failed,
                   new List<AnalyticsEventParam> {
                                new AnalyticsEventParam(
                                   EventProperty.ErrorMessage.ToString(),
                                   AnalyticsHelper.TrimErrorAndGetLine("01d6:"+ex.Message+ex.StackTrace)
                                   )
                   },
                   updateViewCount: true);
            }
#pragma warning disable CS8603 // Possible null reference return.
            return null;
#pragma warning restore CS8603 // Possible null reference return.
        }

        /// <summary>
        /// Wraps a CYROREXBundle model in a view model, building a new task view model for each of
        /// its tasks through CreateCYROREXTaskViewModel. With addToList false, the caller gets the
        /// view model without it joining CurrentCYROREXItemViewModels.
        /// </summary>
        public CYROREXBundleViewModel AddCYROREXBundle(
            CYROREXBundle cyrorexBundle,
            bool addToList = true
            ) 
        {

            // The task view models are built before the bundle view model, because its constructor
            // takes them.
            var taskVMs = cyrorexBundle.Tasks.Select(t => CreateCYROREXTaskViewModel(t)).ToList();
            var newCYROREXBundle = new CYROREXBundleViewModel(cyrorexBundle, taskVMs)
            {
                Name = cyrorexBundle.Name,
                Description = cyrorexBundle.Description,
                TabHost = cyrorexBundle.TabHost
            };

            if (newCYROREXBundle.Bundle?.IconPathBase64 == null || newCYROREXBundle.Bundle.IconPathBase64.Contains("pack://application") || string.IsNullOrEmpty(newCYROREXBundle.Bundle?.IconPathBase64))
            {
                newCYROREXBundle.Bundle.IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Bundle, TaskObject.View);
            }
            if (addToList)
            {
                CurrentCYROREXItemViewModels.Add(newCYROREXBundle);
            }

            return newCYROREXBundle;
        }

        /// <summary>
        /// Empties the item list only. The export and add-to-bundle selections are kept; ClearLists
        /// empties those.
        /// </summary>
        public void ClearItems()
        {
            CurrentCYROREXItemViewModels.Clear();
        }

        /// <summary>
        /// Appends the new task view model to the end of the list. Unlike CreateNewTask, it does
        /// not select it or log anything.
        /// </summary>
        public CYROREXTaskViewModel AddCYROREXTask(CYROREXTask cyrorexTask)
        {
                CYROREXTaskViewModel newCYROREXTask = CreateCYROREXTaskViewModel(cyrorexTask);
                CurrentCYROREXItemViewModels.Add(newCYROREXTask);
                return newCYROREXTask;
            
        }

        /// <summary>
        /// Removes the bundle from the top-level list. Removing an item that is not in the list
        /// returns false from ObservableCollection.Remove and raises no error. Exceptions are
        /// posted to analytics and thrown again.
        /// </summary>
        public void DeleteCYROREXBundle(CYROREXBundleViewModel gbvm)
        {
            try
            {
                CurrentCYROREXItemViewModels.Remove(gbvm);
            }
            catch (Exception ex)
            {
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                      EventName.ErrorCYROREX.ToString(),
                      AnalyticsEventStatus.Failed,
                      new List<AnalyticsEventParam> {
                                new AnalyticsEventParam(
                                      EventProperty.ErrorMessage.ToString(),
                                      AnalyticsHelper.TrimErrorAndGetLine("e445:"+ex.Message+ex.StackTrace)
                                      )
                  },
                      updateViewCount: true);
                throw ex;
            }
        }

        /// <summary>
        /// Copies a task, names the copy with a " - Copy" suffix and places it right after its
        /// source. It then calls UnselectAllTasksAndBundles and selects the copy. For example,
        /// "Sheets A" becomes "Sheets A - Copy".
        /// </summary>
        public CYROREXTaskViewModel DuplicateCYROREXTask(CYROREXTaskViewModel taskToDuplicate)
        {
            var duplicateCYROREXTask = DuplicateCYROREXTaskViewModel(taskToDuplicate);
            // A copy never starts in the ribbon, even if its source is there.
            // DuplicateCYROREXTaskViewModel sets this on the model; this line sets it on the view
            // model.
            duplicateCYROREXTask.IsTaskInRibbon = false;
            duplicateCYROREXTask.Name = taskToDuplicate.Name + " - Copy";
            // Looks for the source among the top-level tasks by CYROREXItemId. A task held inside a
            // bundle is not found there; IndexOf(null) gives -1, so the copy is appended at the
            // end instead.
            if (CurrentCYROREXItemViewModels.Any() && CurrentCYROREXItemViewModels.IndexOf(CurrentCYROREXItemViewModels.OfType<CYROREXTaskViewModel>().FirstOrDefault(x => x.Task.CYROREXItemId.Equals(taskToDuplicate.Task.CYROREXItemId))) != -1)
            {
                // With the source at index 2, the copy is inserted at index 3, and every later
                // item moves down by one.
                CurrentCYROREXItemViewModels.Insert(CurrentCYROREXItemViewModels.IndexOf(CurrentCYROREXItemViewModels.OfType<CYROREXTaskViewModel>().FirstOrDefault(x => x.Task.CYROREXItemId.Equals(taskToDuplicate.Task.CYROREXItemId))) + 1, duplicateCYROREXTask);
            }
            else
            {
                CurrentCYROREXItemViewModels.Add(duplicateCYROREXTask);
            }

            UnselectAllTasksAndBundles();
            duplicateCYROREXTask.IsSelected = true;

            // The log entry names the source task, not the copy.
            CYROREXLogger.Log(new AppLog
            {
                Status = Status.Success,
                AppAction = AppAction.TaskDuplicated,
                Name = taskToDuplicate.Name

            });
            
            return duplicateCYROREXTask;
        }


        /// <summary>
        /// Builds a separate CYROREXTask from the source's synced state and wraps it through
        /// CreateCYROREXTaskViewModel, without adding it to any list. The copy keeps the source's
        /// name and is not in the ribbon.
        /// </summary>
        public CYROREXTaskViewModel DuplicateCYROREXTaskViewModel(CYROREXTaskViewModel gtvm)
        {
            // Without this sync, the copy would be built from the model as it stood before the
            // user's latest edits in the source view model.
            gtvm.SyncTask();
            var cyrorexTaskSettings = gtvm.Task.Settings;
            // Only SheetPackSettings are deep-copied. Any other settings object is assigned by
            // reference, as is Command, so the copy and the source share that instance.
            if (gtvm.Task.Settings is SheetPackSettings)
            {
                cyrorexTaskSettings = CloneSheetPackSettings((SheetPackSettings)gtvm.Task.Settings);
            }

            // The three selection lists are copied into new lists with ToList, but their entries
            // are the same objects as in the source.
            CYROREXTask newCyrorexTask = new CYROREXTask(gtvm.Action, gtvm.ActionObject, gtvm.ProjectElement)
            {
                Name = gtvm.Name,
                Description = gtvm.Description,
                TabHost = gtvm.TabHost,
                Command = gtvm.Task.Command,
                Settings = cyrorexTaskSettings,
                IconPathBase64 = gtvm.Task.IconPathBase64,
                ElementSelectionLists = gtvm.Task.ElementSelectionLists.ToList(),
                GroupedElementSelectionLists = gtvm.Task.GroupedElementSelectionLists.ToList(),
                ElementSelectionOptions = gtvm.Task.ElementSelectionOptions.ToList(),
                IsTaskInRibbon = false
            };
            var duplicateCYROREXTask = CreateCYROREXTaskViewModel(newCyrorexTask);
            // A copy is executable only if every visible element selection list already has at
            // least one selected filtered element. When there are no visible lists, All returns
            // true and the copy is enabled.
            duplicateCYROREXTask.EnableTaskExecution = duplicateCYROREXTask.SelectableElementsLists
                                            .OfType<ElementViewModelSelectionList>()
                                            .Where(l => l.IsListVisible)
                    .All(l => l.SelectedFilteredElementViewModels.Any());
            return duplicateCYROREXTask;
        }

        /// <summary>
        /// Builds a new SheetPackSettings with its own map from sheets to view ids and its own
        /// layout objects. SheetPackItemSetting and SheetPackOverflowSetting are assigned as they
        /// are.
        /// </summary>
        private SheetPackSettings CloneSheetPackSettings(SheetPackSettings original)
        {
            SheetPackSettings settings = new SheetPackSettings
            {
                SheetPackItemSetting = original.SheetPackItemSetting,
                GroupSheetsWithViewsIds = original.GroupSheetsWithViewsIds?.ToDictionary(kvp => kvp.Key, kvp => kvp.Value?.ToList()), // deep copy
                SheetPackOverflowSetting = original.SheetPackOverflowSetting,
                AllSheetPackLayoutsCreated = original.AllSheetPackLayoutsCreated?.Select(layout => DeepCloneSheetPackLayout(layout)).ToList() // deep copy
            };

            // The selected layout has to point into the new layout list, not the old one. It is
            // found by its index in the original list, and the clone at that index is used:
            // selected at index 1 of 3 gives settings.AllSheetPackLayoutsCreated[1]. If it is not
            // in the list, or the list is null, it is cloned on its own.
            if (original.SelectedSheetPackLayout != null)
            {
                int index = original.AllSheetPackLayoutsCreated?.IndexOf(original.SelectedSheetPackLayout) ?? -1;
                if (index >= 0 && settings.AllSheetPackLayoutsCreated != null)
                {
                    settings.SelectedSheetPackLayout = settings.AllSheetPackLayoutsCreated[index];
                }
                else
                {
                    settings.SelectedSheetPackLayout = DeepCloneSheetPackLayout(original.SelectedSheetPackLayout);
                }
            }

            return settings;
        }

        private SheetPackLayout DeepCloneSheetPackLayout(SheetPackLayout original)
        {
            // The clone gets a new Guid, so it is a distinct layout even though its name matches.
            // Grid lines and zone panels are rebuilt. A null ZonePanels becomes an empty
            // collection, while a null NewZonesAndSettings stays null.
            return new SheetPackLayout(original.Name)
            {
                Rows = original.Rows,
                Columns = original.Columns,
                RowYLocations = original.RowYLocations?.ToList(),
                ColumnsXLocations = original.ColumnsXLocations?.ToList(),
                CollectionBoxesHeight = original.CollectionBoxesHeight,
                CollectionBoxesWidth = original.CollectionBoxesWidth,
                Guid = Guid.NewGuid(),
                TemplateZoneCount = original.TemplateZoneCount,
                Spacing = original.Spacing,
                RowColumnCellChildMap = original.RowColumnCellChildMap, // shallow copy
                HorizontalLines = original.HorizontalLines?.Select(line => new SheetPackLayout.GridLine { Position = line.Position, isHorizontal = line.isHorizontal }).ToList(),
                VerticalLines = original.VerticalLines?.Select(line => new SheetPackLayout.GridLine { Position = line.Position, isHorizontal = line.isHorizontal }).ToList(),
                NewZonesAndSettings = original.NewZonesAndSettings?.Select(tuple => (CloneZonePanel(tuple.Item1), CloneZoneSettings(tuple.Item2))).ToList(),
                Orientation = original.Orientation,
                ZonePanels = new ObservableCollection<ZonePanel>(original.ZonePanels?.Select(zp => CloneZonePanel(zp)) ?? new List<ZonePanel>())
            };
        }

        /// <summary>
        /// Recursive: panels nested in ZonePanelsInside are cloned the same way, and a null nested
        /// list becomes an empty one. A null panel returns null, so tuples in NewZonesAndSettings
        /// keep a null panel. Zone is copied through its own Clone method.
        /// </summary>
        private ZonePanel CloneZonePanel(ZonePanel original)
        {
            if (original == null) return null;

            return new ZonePanel
            {
                Index = original.Index,
                HeightPercentageDouble = original.HeightPercentageDouble,
                WidthPercentageDouble = original.WidthPercentageDouble,
                AnchorPoint = original.AnchorPoint,
                Zone = original.Zone.Clone(),
                ZonePanelsInside = original.ZonePanelsInside?.Select(zp => CloneZonePanel(zp)).ToList() ?? new List<ZonePanel>()
            };
        }

        /// <summary>
        /// Copies the scalar options directly and rebuilds each ZonePackItemSettings tuple. The
        /// first three items are kept as they are, and the filter set in the fourth is cloned. A
        /// null original returns null.
        /// </summary>
        private ZoneSettings CloneZoneSettings(ZoneSettings original)
        {
            if (original == null) return null;

            return new ZoneSettings
            {
                ViewSortingOptionsSelected = original.ViewSortingOptionsSelected,
                ArrangeOrientation = original.ArrangeOrientation,
                HorizontalSpacing = original.HorizontalSpacing,
                VerticalSpacing = original.VerticalSpacing,
                
                AnchorPoint = original.AnchorPoint,
                IndexOrderSelected = original.IndexOrderSelected,
                ViewportTypeId = original.ViewportTypeId,
                ZonePackItemSettings = original.ZonePackItemSettings?.Select(tuple => (tuple.Item1, tuple.Item2, tuple.Item3, CloneCYROREXFilterSet(tuple.Item4))).ToList()
            };
        }

        /// <summary>
        /// Each filter becomes a new CYROREXFilter with the same four fields. A null Filters list
        /// becomes an empty one, and Category is assigned as it is.
        /// </summary>
        private CYROREXFilterSet CloneCYROREXFilterSet(CYROREXFilterSet original)
        {
            if (original == null) return null;

            return new CYROREXFilterSet
            {
                Filters = original.Filters?.Select(filter => new CYROREXFilter
                {
                    CategoryId = filter.CategoryId,
                    ParameterName = filter.ParameterName,
                    Evaluator = filter.Evaluator,
                    Input = filter.Input
                }).ToList() ?? new List<CYROREXFilter>(),
                TrueForAll = original.TrueForAll,
                Category = original.Category
            };
        }


        /// <summary>
        /// Builds every task view model in this class, in this order: fix the icon; build selection
        /// lists from the task's action, object and project element; restore saved options and
        /// fixed-category filters; build the settings view model; replace category-changeable lists
        /// and groups with the stored ones; notify each list. The result is not added to
        /// CurrentCYROREXItemViewModels.
        /// </summary>
        public CYROREXTaskViewModel CreateCYROREXTaskViewModel(CYROREXTask cyrorexTask)
        {
            var newCYROREXTaskVM = new CYROREXTaskViewModel(cyrorexTask);
            // Uses the same icon rule as AddCYROREXBundle, but the default icon is chosen from the
            // task's action and object.
            if (newCYROREXTaskVM.Task.IconPathBase64 == null || newCYROREXTaskVM.Task.IconPathBase64.Contains("pack://application") || string.IsNullOrEmpty(newCYROREXTaskVM.Task.IconPathBase64))
            { 
                  newCYROREXTaskVM.Task.IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(cyrorexTask.Action, cyrorexTask.ActionObject);
            }
            else
            {
                DebugLogger.Log("task Name:" + cyrorexTask.Name + "- "+ cyrorexTask.IconPathBase64);
            }
            // ToList fixes the order, because IndexOf below pairs each list with the saved option
            // at the same position.
            var newEleListVMs = newCYROREXTaskVM.CollectElementsByTaskSettings(cyrorexTask.Action, cyrorexTask.ActionObject, cyrorexTask.ProjectElement).ToList();
            foreach (var newListVM in newEleListVMs)
            {
                newCYROREXTaskVM.SelectableElementsLists.Add(newListVM);
                // Options are matched by position: the list at index i gets
                // ElementSelectionOptions[i], or null when fewer options were saved. Three lists
                // with two saved options leave the third list's option null.
                newListVM.ElementSelectionOptionSelected = cyrorexTask
                                                        .ElementSelectionOptions.ElementAtOrDefault(newEleListVMs.IndexOf(newListVM));
                //selects the correct way to set element selection
                if (!newListVM.AllowCategoryChange)
                {
                    // For a fixed-category list, the saved list is found by category id, and its
                    // filters are applied only when it has at least one.
                    var selectionList = cyrorexTask.ElementSelectionLists.FirstOrDefault(x => x.CategoryId == newListVM.Category.ElementId);
                    if (selectionList != null)
                    {
                        var elementWithFilterButton = selectionList;
                        if(elementWithFilterButton!= null && elementWithFilterButton.FilterSet!= null && elementWithFilterButton.FilterSet.Filters!=null && elementWithFilterButton.FilterSet.Filters.Any())
                        {
                            AddFilterToSelectionList(newListVM, elementWithFilterButton);
                        }
                        
                    }

                }

                
            }
            // The settings view model is built after the selection lists exist, from the task's
            // stored Settings.
            newCYROREXTaskVM.SettingsCollection = CYROREXTaskViewModel.CreateTaskSettingsViewModel(newCYROREXTaskVM,cyrorexTask.Settings);
            DebugLogger.Log($"CreateCYROREXTaskViewModel count {cyrorexTask.ElementSelectionLists.Count()}");
            DebugLogger.Log($"CreateCYROREXTaskViewModel count {cyrorexTask.GroupedElementSelectionLists.Count()}");
            // This branch runs when the task saved any list with AllowCategoryChange, or any
            // group.
            if (cyrorexTask.ElementSelectionLists.Any(x=>x.AllowCategoryChange) || cyrorexTask.GroupedElementSelectionLists.Any())
            {
                // the element lists are stored, not created
                DebugLogger.Log($"Adding stored lists called");
                // The generated lists with AllowCategoryChange are removed first. ToList takes a
                // snapshot, because removing from the ObservableCollection while enumerating it
                // directly would throw.
                foreach (var item in newCYROREXTaskVM.SelectableElementsLists.OfType<ElementViewModelSelectionList>().Where(l => l.AllowCategoryChange).ToList())
                {
                    newCYROREXTaskVM.SelectableElementsLists.Remove(item);
                }
                foreach (var list in cyrorexTask.ElementSelectionLists)
                {
                    if(list.AllowCategoryChange)
                    {
                       
                        DebugLogger.Log($" {list.CategoryName} called adding selection list");
                        // The category is looked up by id in
                        // RevitStateViewModel.Instance.Categories. An id that is not found gives
                        // null, and that null is passed on to AddCategorySelectionList.
                        CategoryViewModel selectedCat = RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId == list.CategoryId);
                        // The second argument is false only for Create tasks whose project element
                        // is None, and true otherwise; AddCategorySelectionList decides what it
                        // means.
                        var selectionList = newCYROREXTaskVM.Action == ItemAction.Create && newCYROREXTaskVM.ProjectElement == TaskObject.None ? newCYROREXTaskVM.AddCategorySelectionList(selectedCat, false) : newCYROREXTaskVM.AddCategorySelectionList(selectedCat, true);
                        AddFilterToSelectionList(selectionList, list);
                    }
                }

                foreach (var strings in cyrorexTask.GroupedElementSelectionLists)
                {
                    // Each stored group gets a new group list with the saved group name. Only the
                    // member lists with AllowCategoryChange are rebuilt, and the group is added
                    // even when none were.
                    var newGroupListVm = new GroupElementViewModelSelectionList(strings.GroupName);
                    DebugLogger.Log($"newGroupList called");
                    foreach (var list in strings.ElementSelectionListInsideGroup)
                    {
                        if(list.AllowCategoryChange)
                        {
                            CategoryViewModel selectedCat = RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId == list.CategoryId);
                            var groupSelectionList = newCYROREXTaskVM.AddNewCategorySelectionListToDimensionGroup(newGroupListVm, selectedCat);
                            AddFilterToSelectionList(groupSelectionList, list);
                        }
                    }
                    newCYROREXTaskVM.SelectableElementsLists.Add(newGroupListVm);
                }
            }
            else
            {
                DebugLogger.Log($"Adding stored lists never gets called");
            }
           
            // OnSelectionChanged runs on each element list only now, after all lists, options and
            // filters are in place.
            foreach (var item in newCYROREXTaskVM.SelectableElementsLists.OfType<ElementViewModelSelectionList>())
            {
                item.OnSelectionChanged();
            }
            return newCYROREXTaskVM;
        }
        /// <summary>
        /// Copies the stored set's TrueForAll flag and its filters onto the view model's filter
        /// set, then calls OnSelectionChanged. It returns false and changes nothing when the target
        /// or its FilterSet is null, when the stored set is null, or when the set has no filters.
        /// Filters are added to whatever the target already holds; nothing is cleared first.
        /// </summary>
        private bool AddFilterToSelectionList(ElementViewModelSelectionList newListVm, ElementSelectionList list)
        {
            if (newListVm == null || newListVm.FilterSet == null)
            {
                DebugLogger.Log("-newListVm is null-");
                return false;
            }

            if (list.FilterSet == null)
            {
                DebugLogger.Log("selectionList.FilterSet == null");
                return false;
            }

            if (!list.FilterSet.Filters.Any())
            {
                DebugLogger.Log("-Adding filters is empty-");
                return false;
            }

            newListVm.FilterSet.TrueForAll = list.FilterSet.TrueForAll;
            foreach (var filter in list.FilterSet.Filters)
            {
                newListVm.FilterSet.AddFilter(filter.CategoryId, filter.ParameterName,filter.Evaluator, filter.Input);
                DebugLogger.Log("-newListVm.FilterSet.AddFilter- "+ filter.Input);
            }

            newListVm.OnSelectionChanged();
            return true;
        }

        /// <summary>
        /// Copies a bundle under its name plus the suffix, duplicating each task view model and
        /// keeping the icon, description and tab. The new CYROREXBundle model starts with an empty
        /// task list; the copied tasks go only to the view model. The copy is not added to the
        /// list. On any exception, the error goes to DebugLogger and the method returns null.
        /// </summary>
        public CYROREXBundleViewModel DuplicateCYROREXBundleViewModel(CYROREXBundleViewModel gbvm, string suffix)
        {
            try
            {
                // The suffix is appended exactly as given: "Level Set" with " - Copy" gives "Level
                // Set - Copy", so the suffix must carry its own spacing.
                string bundleName = gbvm.Name + suffix;
                var cyrorexBundleToDuplicate = new CYROREXBundle(gbvm.Bundle.IconPathBase64, new List<CYROREXTask>())
                {
                    Name = bundleName,
                    Description = gbvm.Description,
                    TabHost = gbvm.TabHost
                };

                //creating the vms to add the original vm tasks to the new vm
                List<CYROREXTaskViewModel> duplicateVmTasks = new List<CYROREXTaskViewModel>();
                foreach (CYROREXTaskViewModel svm in gbvm.TaskViewModels)
                {

                    // Copied tasks keep their original names; only the bundle name gets the
                    // suffix.
                    var duplicateCYROREXTaskViewModel = DuplicateCYROREXTaskViewModel(svm);
                    duplicateVmTasks.Add(duplicateCYROREXTaskViewModel);
                }
                var duplicateCYROREXBundleViewModel = new CYROREXBundleViewModel(cyrorexBundleToDuplicate, duplicateVmTasks)
                {
                    Name = cyrorexBundleToDuplicate.Name,
                    Description = cyrorexBundleToDuplicate.Description,
                    TabHost = cyrorexBundleToDuplicate.TabHost
                };
                return duplicateCYROREXBundleViewModel;
            }
            catch (Exception ex)
            { 
                DebugLogger.Log(ex);
                return null;
            }
            
        }
        /// <summary>
        /// Creates a task for the chosen action, object and reference, taking description, command
        /// and settings from existingTask. It then appends the task to the list and selects it. The
        /// name is NewTaskName when useDefaultName is true, and existingTask's name otherwise. On
        /// any exception, including a null existingTask, it logs, posts to analytics and returns
        /// null.
        /// </summary>
        public CYROREXTaskViewModel CreateNewTask(CYROREXTask existingTask, ItemAction actionSelected, TaskObject objectSelected, TaskObject referenceSelected, bool useDefaultName, string tabName = "")
        {
            try
            {
                // Settings is assigned the same object that existingTask holds, not a copy.
                var newCYROREXTask = new CYROREXTask(actionSelected, objectSelected, referenceSelected)
                {
                    Name = useDefaultName ? NewTaskName : existingTask.Name,
                    Description = existingTask.Description,
                    Command = existingTask.Command,
                    Settings = existingTask.Settings,
                };
                // ChangeIconPath receives the existing icon along with the new action and object,
                // and that method decides which icon is kept.
                newCYROREXTask.ChangeIconPath(existingTask.IconPathBase64,newCYROREXTask.Action, newCYROREXTask.ActionObject);
                CYROREXTaskViewModel newCYROREXTaskViewModel = CreateCYROREXTaskViewModel(newCYROREXTask);
                

                CurrentCYROREXItemViewModels.Add(newCYROREXTaskViewModel);
                // Only the new task is set as selected; other items' selection is left unchanged.
                newCYROREXTaskViewModel.IsSelected = true;
                // Same tab rule as in CreateNewBundle: "All" leaves TabHost unassigned, and any
                // other value is copied.
                if (tabName != "All")
                {
                    newCYROREXTaskViewModel.TabHost = tabName;
                }
                CYROREXLogger.Log(new AppLog
                {
                    Status = Status.Success,
                    AppAction = AppAction.TaskCreated,
                    Name = newCYROREXTaskViewModel.Name
                });
                return newCYROREXTaskViewModel;
            }
            catch (Exception ex)
            {
                CYROREXLogger.Log(new AppLog
                {
                    Status = Status.Failed,
                    AppAction = AppAction.TaskCreated,
                    Notes = ex.ToString()
                });
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                  EventName.ErrorCYROREX.ToString(),
                  AnalyticsEventStatus.Failed,
                  new List<AnalyticsEventParam> {
                                new AnalyticsEventParam(
                                  EventProperty.ErrorMessage.ToString(),
                                  AnalyticsHelper.TrimErrorAndGetLine("de55:"+ex.Message+ex.StackTrace)
                                  )
                  },
                  updateViewCount: true);
            }
#pragma warning disable CS8603 // Possible null reference return.
            return null;
#pragma warning restore CS8603 // Possible null reference return.
        }

        /// <summary>
        /// Turns the name and the cleaned description into a Guid through GetGuidFromTaskString, so
        /// the same pair always gives the same Guid.
        /// </summary>
        private static Guid GetGuidFromNameAndDescription(CYROREXTask cyrorexTask)
        {
            var taskString = new List<string> { "Name: " + cyrorexTask.Name };
            // With Multiline, ^\s+$ matches lines made only of whitespace, and [\r\n]* removes
            // their line breaks, so blank lines disappear. For example, "a\n\n  \nb" becomes
            // "a\nb".
            string cleanDescription = Regex.Replace(cyrorexTask.Description, @"^\s+$[\r\n]*", string.Empty, RegexOptions.Multiline);
            taskString.Add("Description: " + cleanDescription);
            return GetGuidFromTaskString(taskString);
        }

        /// <summary>
        /// Joins the strings with commas, hashes the UTF-8 bytes with MD5, and uses the 16-byte
        /// digest directly as the Guid's bytes. Any change in text or order gives a different Guid.
        /// </summary>
        private static Guid GetGuidFromTaskString(List<string> cyrorexTaskStrings)
        {
            using (var md5 = MD5.Create())
            {

                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(
                        string.Join(",", cyrorexTaskStrings)
                    ));
                return new Guid(bytes);
            };
        }

        // the format is being saved in the task string textbox
        public static List<string> GetTaskStrings(CYROREXTask cyrorexTask, bool addCYROREXTaskId)
        {
            // Builds the lines "Task", "Name: …", "Description: …" and "Categories: …", then an
            // optional "Settings: …" line and an optional "Task ID: …" line, and ends with an
            // empty string.
            var taskString = new List<string>();

            taskString.Add("Task");
            taskString.Add("Name: " + cyrorexTask.Name);
            string cleanDescription = Regex.Replace(cyrorexTask.Description, @"^\s+$[\r\n]*", string.Empty, RegexOptions.Multiline);
            taskString.Add("Description: " + cleanDescription);
            List<string> catNames = new List<string>();
            // Category ids not found in RevitStateViewModel.Instance.Categories are skipped, so
            // the line can read "Categories: " with nothing after it.
            foreach (int categoryId in cyrorexTask.Categories)
            {
                int integerCategory = categoryId;
                CategoryViewModel selectedCat = RevitStateViewModel.Instance.Categories.FirstOrDefault(c => c.ElementId.Equals(integerCategory));
                if (selectedCat != null)
                {
                    catNames.Add(selectedCat.Name);
                }
            }
            taskString.Add("Categories: " + string.Join(", ", catNames));

            // A Settings line appears only for Create View tasks whose settings are
            // ViewCreationSettings with at least one entry marked MakeView. It lists the ViewType
            // of each such entry, separated by commas.
            if (cyrorexTask.Action == ItemAction.Create && cyrorexTask.ActionObject == TaskObject.View)
            {
                var taskSettings = cyrorexTask.Settings as ViewCreationSettings;
                if (taskSettings != null)
                {
                    if (taskSettings.AllViewCreationSettings.Any(x => x.MakeView))
                    {
                        taskString.Add($"Settings: {string.Join(", ", taskSettings.AllViewCreationSettings.Where(x => x.MakeView).Select(e=>e.ViewType))}");
                    }
                }
            }

            if (addCYROREXTaskId)
            {
                taskString.Add($"Task ID: {cyrorexTask.CYROREXItemId}");
            }

            taskString.Add("");
            return taskString;
        }
        #endregion

        /// <summary>
        /// Works like ExportItems but over the whole list, with no logging and no exception
        /// handling. It syncs every task, then splits the items into tasks and bundles.
        /// </summary>
        public static CYROREXItemList GetSavedCYROREXItemList()
        {
            var items = Instance.GetAllItemsForExport(false);
            return new CYROREXItemList(                                    
                items.Where(vm => vm is CYROREXTask).Cast<CYROREXTask>().ToList(), 
                items.Where(vm => vm is CYROREXBundle).Cast<CYROREXBundle>().ToList());
        }

        #region Methods
        public ObservableCollection<TaskTab> UITabs
        {
            get;
            set;
        } = new ObservableCollection<TaskTab>();

        public string ActiveTab { get; set; } = "";

        /// <summary>
        /// Gets or sets the text of the name of the bundle to be created.
        /// </summary>
        public string NewBundleName { get; set; } = "";
        /// <summary>
        /// CreateNewTask reads this when useDefaultName is true, just as CreateNewBundle reads
        /// NewBundleName.
        /// </summary>
        public string NewTaskName { get; set; } = "";
        public string NewFileExportName { get; set; } = "CYROREXTasks";
        /// <summary>
        /// Groups uses this only while SearchIsToggle is true; an empty value shows all items.
        /// </summary>
        public string SearchText { get; set; } = "";
        /// <summary>
        /// Backing lists for the two selection properties below. ClearLists empties them in place.
        /// </summary>
        public List<CYROREXTaskViewModel> _selectedTaskForAddingToBundle = new List<CYROREXTaskViewModel>();
        public List<CYROREXItemViewModel> _selectedTasksBundleForExport = new List<CYROREXItemViewModel>();

        public IEnumerable<CYROREXTaskViewModel> SelectedTaskForBundleCreation { get; set; } = new List<CYROREXTaskViewModel>();
        public IEnumerable<CYROREXTask> SelectedTaskLibraryForCreation { get; set; } = new List<CYROREXTask>();
        public IEnumerable<CYROREXBundle> SelectedBundleLibraryForCreation { get; set; } = new List<CYROREXBundle>();
        /// <summary>
        /// The setter ignores null and stores a copy of the given sequence, so later changes to
        /// that sequence do not show here.
        /// </summary>
        public IEnumerable<CYROREXTaskViewModel> SelectedTaskForAddingToBundle
        {
            get => _selectedTaskForAddingToBundle;
            set { if (value == null) { return; } _selectedTaskForAddingToBundle = value.ToList(); }
        }

        /// <summary>
        /// GetAllItemsForExport(true), and so ExportItems, reads this selection. The setter has the
        /// same null guard and copy as above.
        /// </summary>
        public IEnumerable<CYROREXItemViewModel> SelectedTasksBundleForExport
        {
            get => _selectedTasksBundleForExport;
            set { if (value == null) { return; } _selectedTasksBundleForExport = value.ToList(); }
        }
        /// <summary>
        /// Empties both selection lists in place. SelectedTaskForBundleCreation and the two library
        /// selections keep their contents.
        /// </summary>
        public void ClearLists()
        {
            _selectedTaskForAddingToBundle.Clear();
            _selectedTasksBundleForExport.Clear();
        }
        #endregion
        /// <summary>
        /// Sets IsSelected to false on every bundle in the list and on the task view models held in
        /// those bundles. Exceptions are posted to analytics and not thrown again.
        /// </summary>
        public void UnselectAllTasksAndBundles()
        {
            try
            {
                var bundleVms = ItemInventoryControlViewModel.Instance.CurrentCYROREXItemViewModels
                    .Where(vm => vm is CYROREXBundleViewModel).Cast<CYROREXBundleViewModel>().ToList();

                var tasks = bundleVms
                                .SelectMany(b => b.TaskViewModels).ToList();

                var itemTasks = tasks
                                .Where(vm => vm != null).Cast<CYROREXTaskViewModel>().ToList();

                tasks.AddRange(itemTasks);

                foreach (var b in bundleVms)
                {
                    b.IsSelected = false;
                }

                foreach (var task in tasks)
                {
                    task.IsSelected = false;
                }
            }
            catch (Exception ex)
            {
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                     EventName.ErrorCYROREX.ToString(),
                     AnalyticsEventStatus.Failed,
                     new List<AnalyticsEventParam> {
                                new AnalyticsEventParam(
                                     EventProperty.ErrorMessage.ToString(),
                                     AnalyticsHelper.TrimErrorAndGetLine("c23d:"+ex.Message+ex.StackTrace)
                                     )
                  },
                     updateViewCount: true);
            }
        }


        private ObservableCollection<ItemActions> _ActiveItemActions;

        private ObservableCollection<TaskObjects> _ActiveTaskObjects;

        private ObservableCollection<TaskReference> _ActiveTaskReferences;

        private ItemActions _SelectedItemAction;

        private TaskObjects _SelectedTaskObject;

        private TaskReference _SelectedTaskReference;

        /// <summary>
        /// Mirrors a model element change into the RevitStateViewModel collections. When addModInfo
        /// is at its default (false, null, 0), the element was removed and is taken out of the
        /// first collection holding its id. Otherwise categoryId picks the collection, and
        /// isModified chooses between appending the element and replacing the old entry in place.
        /// </summary>
        public void RefreshCYROREXTaskViewModels(int elementId, (bool isModified, ElementViewModel addModInfo, int categoryId) addModInfo = default)
        {
            // Ids 0 and -1 are ignored outright, whatever addModInfo holds.
            if (elementId == 0 || elementId == -1)
            {
                return;
            }
            // Any non-default part of the tuple sends the call down the add or change paths; only
            // an all-default tuple reaches the removal code at the end.
            var (addModIndoIsModified, element, categoryId) = addModInfo;
            if (addModIndoIsModified || element != null || categoryId != 0)
            {
                if (!addModInfo.isModified)
                {


                    // Add path: the element is appended to the collection whose category id
                    // matches. A categoryId equal to ScopeBoxCategoryEnum goes to ScopeBoxes, and
                    // an id matching no branch adds nothing.
                    if (addModInfo.categoryId == -2000240)
                    {
                        RevitStateViewModel.Instance.Levels.Add(addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.ScopeBoxCategoryEnum)
                    {
                        RevitStateViewModel.Instance.ScopeBoxes.Add(addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.RoomCategoryEnum)
                    {
                        RevitStateViewModel.Instance.Rooms.Add(addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == -2000279)
                    {
                        // For this category id, the name decides where the element goes: a name
                        // containing the English legend text goes to Legends, anything else to
                        // Views. Only the English string is checked.
                        if (addModInfo.addModInfo.ElementName.Contains(LanguageConverter.LegendString(LanguageType.English_USA)))
                        {
                            RevitStateViewModel.Instance.Legends.Add(addModInfo.addModInfo);
                        }
                        else
                        {
                            RevitStateViewModel.Instance.Views.Add(addModInfo.addModInfo);
                        }

                    }  
                    else if (addModInfo.categoryId == EnumToIntConverter.SchedulesCategoryEnum)
                    {
                        RevitStateViewModel.Instance.Schedules.Add(addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.SheetCategoryEnum)
                    {
                        RevitStateViewModel.Instance.Sheets.Add(addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.TitleBlockCategoryEnum)
                    {
                        RevitStateViewModel.Instance.TitleBlocks.Add(addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.DimensionCategoryEnum)
                    {
                        RevitStateViewModel.Instance.DimensionTypes.Add(addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == -2000267)
                    {
                        RevitStateViewModel.Instance.Assemblies.Add(addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.ViewFamilyTypeEnum)
                    {
                        RevitStateViewModel.Instance.ViewFamilyTypes.Add(addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.ViewportTypeEnum)
                    {
                        RevitStateViewModel.Instance.ViewportTypes.Add(addModInfo.addModInfo);
                    }
                    
                }
            }
            if (addModIndoIsModified||element != null|| categoryId != 0)
            {
                if (addModInfo.isModified)
                {
                    
                    // Change path: the old entry with the same element id is removed and the new
                    // one is inserted at its index, so list order is kept. If no old entry exists,
                    // length stays 0 and the element goes to the front. An old entry at index 4
                    // gives a new entry at 4.
                    int length = 0;
                    if (addModInfo.categoryId == -2000240)
                    {
                        var old = RevitStateViewModel.Instance.Levels.FirstOrDefault(s => s.ElementId == elementId);
                        if (old != null)
                        {
                            length = RevitStateViewModel.Instance.Levels.IndexOf(old);
                            RevitStateViewModel.Instance.Levels.Remove(old);
                        }


                        RevitStateViewModel.Instance.Levels.Insert(length, addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.ScopeBoxCategoryEnum)
                    {
                        var old = RevitStateViewModel.Instance.ScopeBoxes.FirstOrDefault(s => s.ElementId == elementId);
                        if (old != null)
                        {
                            length = RevitStateViewModel.Instance.ScopeBoxes.IndexOf(old);
                            RevitStateViewModel.Instance.ScopeBoxes.Remove(old);
                        }
                        RevitStateViewModel.Instance.ScopeBoxes.Insert(length, addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.RoomCategoryEnum)
                    {
                        var old = RevitStateViewModel.Instance.Rooms.FirstOrDefault(s => s.ElementId == elementId);
                        if (old != null)
                        {
                            length = RevitStateViewModel.Instance.Rooms.IndexOf(old);
                            RevitStateViewModel.Instance.Rooms.Remove(old);
                        }
                        RevitStateViewModel.Instance.Rooms.Insert(length, addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == -2000279)
                    {
                        // Legends or Views is chosen from the new element's name. An element whose
                        // new name no longer contains the legend text is therefore looked up in
                        // Views, not Legends.
                        if (addModInfo.addModInfo.ElementName.Contains(LanguageConverter.LegendString(LanguageType.English_USA)))
                        {
                            var old = RevitStateViewModel.Instance.Legends.FirstOrDefault(s => s.ElementId == elementId);
                            if (old != null)
                            {
                                length = RevitStateViewModel.Instance.Legends.IndexOf(old);
                                RevitStateViewModel.Instance.Legends.Remove(old);
                            }


                            RevitStateViewModel.Instance.Legends.Insert(length, addModInfo.addModInfo);
                        }
                        else
                        {
                            var old = RevitStateViewModel.Instance.Views.FirstOrDefault(s => s.ElementId == elementId);
                            if (old != null)
                            {
                                length = RevitStateViewModel.Instance.Views.IndexOf(old);
                                RevitStateViewModel.Instance.Views.Remove(old);
                            }

                            RevitStateViewModel.Instance.Views.Insert(length, addModInfo.addModInfo);
                        }

                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.SchedulesCategoryEnum)
                    {
                        var old = RevitStateViewModel.Instance.Schedules.FirstOrDefault(s => s.ElementId == elementId);
                        if (old != null)
                        {
                            length = RevitStateViewModel.Instance.Schedules.IndexOf(old);
                            RevitStateViewModel.Instance.Schedules.Remove(old);
                        }
                        RevitStateViewModel.Instance.Schedules.Insert(length, addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.SheetCategoryEnum)
                    {
                        var old = RevitStateViewModel.Instance.Sheets.FirstOrDefault(s => s.ElementId == elementId);
                        if (old != null)
                        {
                            length = RevitStateViewModel.Instance.Sheets.IndexOf(old);
                            RevitStateViewModel.Instance.Sheets.Remove(old);
                        }
                        RevitStateViewModel.Instance.Sheets.Insert(length, addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.TitleBlockCategoryEnum)
                    {
                        var old = RevitStateViewModel.Instance.TitleBlocks.FirstOrDefault(s => s.ElementId == elementId);
                        if (old != null)
                        {
                            length = RevitStateViewModel.Instance.TitleBlocks.IndexOf(old);
                            RevitStateViewModel.Instance.TitleBlocks.Remove(old);
                        }
                        RevitStateViewModel.Instance.TitleBlocks.Insert(length, addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.DimensionCategoryEnum)
                    {
                        var old = RevitStateViewModel.Instance.DimensionTypes.FirstOrDefault(s => s.ElementId == elementId);
                        if (old != null)
                        {
                            length = RevitStateViewModel.Instance.DimensionTypes.IndexOf(old);
                            RevitStateViewModel.Instance.DimensionTypes.Remove(old);
                        }
                        RevitStateViewModel.Instance.DimensionTypes.Insert(length, addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.ViewFamilyTypeEnum)
                    {
                        var old = RevitStateViewModel.Instance.ViewFamilyTypes.FirstOrDefault(s => s.ElementId == elementId);
                        if (old != null)
                        {
                            length = RevitStateViewModel.Instance.ViewFamilyTypes.IndexOf(old);
                            RevitStateViewModel.Instance.ViewFamilyTypes.Remove(old);
                        }
                        RevitStateViewModel.Instance.ViewFamilyTypes.Insert(length, addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == EnumToIntConverter.ViewportTypeEnum)
                    {
                        var old = RevitStateViewModel.Instance.ViewportTypes.FirstOrDefault(s => s.ElementId == elementId);
                        if (old != null)
                        {
                            length = RevitStateViewModel.Instance.ViewportTypes.IndexOf(old);
                            RevitStateViewModel.Instance.ViewportTypes.Remove(old);
                        }
                        RevitStateViewModel.Instance.ViewportTypes.Insert(length, addModInfo.addModInfo);
                    }
                    else if (addModInfo.categoryId == -2000267)
                    {

                        var old = RevitStateViewModel.Instance.Assemblies.FirstOrDefault(s => s.ElementId == elementId);
                        if (old != null)
                        {
                            length = RevitStateViewModel.Instance.Assemblies.IndexOf(old);
                            RevitStateViewModel.Instance.Assemblies.Remove(old);
                        }
                        RevitStateViewModel.Instance.Assemblies.Insert(length, addModInfo.addModInfo);
                    }
                    
                }
            }
            // The add and change paths end here; the code below runs only for a removal.
            if (addModIndoIsModified || element != null || categoryId != 0)
            {
                return;
            }
            // Removal checks the collections in a fixed order and stops at the first one that
            // holds the id. The list of collections includes ViewTemplates, which no add or change
            // branch writes to. An id found in none of them changes nothing.
            if (RevitStateViewModel.Instance.Levels.Any(x => x.ElementId.Equals(elementId)))
            {
                RevitStateViewModel.Instance.Levels.Remove(
                RevitStateViewModel.Instance.Levels.FirstOrDefault(x => x.ElementId.Equals(elementId)));
                return;
            }
            else if (RevitStateViewModel.Instance.ScopeBoxes.Any(x => x.ElementId.Equals(elementId)))
            {
                RevitStateViewModel.Instance.ScopeBoxes.Remove(
                RevitStateViewModel.Instance.ScopeBoxes.FirstOrDefault(x => x.ElementId.Equals(elementId)));
                return;
            }
            else if (RevitStateViewModel.Instance.Rooms.Any(x => x.ElementId.Equals(elementId)))
            {
                RevitStateViewModel.Instance.Rooms.Remove(
                RevitStateViewModel.Instance.Rooms.FirstOrDefault(x => x.ElementId.Equals(elementId)));
                return;
            }
            else if (RevitStateViewModel.Instance.DimensionTypes.Any(x => x.ElementId.Equals(elementId)))
            {
                RevitStateViewModel.Instance.DimensionTypes.Remove(
                RevitStateViewModel.Instance.DimensionTypes.FirstOrDefault(x => x.ElementId.Equals(elementId)));
                return;
            }
            else if (RevitStateViewModel.Instance.Views.Any(x => x.ElementId.Equals(elementId)))
            {
                RevitStateViewModel.Instance.Views.Remove(
                RevitStateViewModel.Instance.Views.FirstOrDefault(x => x.ElementId.Equals(elementId)));
                return;
            }
            else if (RevitStateViewModel.Instance.Sheets.Any(x => x.ElementId.Equals(elementId)))
            {
                RevitStateViewModel.Instance.Sheets.Remove(
                RevitStateViewModel.Instance.Sheets.FirstOrDefault(x => x.ElementId.Equals(elementId)));
                return;
            }
            else if (RevitStateViewModel.Instance.ViewTemplates.Any(x => x.ElementId.Equals(elementId)))
            {
                RevitStateViewModel.Instance.ViewTemplates.Remove(
                RevitStateViewModel.Instance.ViewTemplates.FirstOrDefault(x => x.ElementId.Equals(elementId)));
                return;
            }
            else if (RevitStateViewModel.Instance.ViewFamilyTypes.Any(x => x.ElementId.Equals(elementId)))
            {
                RevitStateViewModel.Instance.ViewFamilyTypes.Remove(
                RevitStateViewModel.Instance.ViewFamilyTypes.FirstOrDefault(x => x.ElementId.Equals(elementId)));
                return;
            }
            else if (RevitStateViewModel.Instance.Schedules.Any(x => x.ElementId.Equals(elementId)))
            {
                RevitStateViewModel.Instance.Schedules.Remove(
                RevitStateViewModel.Instance.Schedules.FirstOrDefault(x => x.ElementId.Equals(elementId)));
                return;
            }
            else if (RevitStateViewModel.Instance.Legends.Any(x => x.ElementId.Equals(elementId)))
            {
                RevitStateViewModel.Instance.Legends.Remove(
                RevitStateViewModel.Instance.Legends.FirstOrDefault(x => x.ElementId.Equals(elementId)));
                return;
            }
            else if (RevitStateViewModel.Instance.Assemblies.Any(x => x.ElementId.Equals(elementId)))
            {
                RevitStateViewModel.Instance.Assemblies.Remove(
                RevitStateViewModel.Instance.Assemblies.FirstOrDefault(x => x.ElementId.Equals(elementId)));
                return;
            }
            
        }
        /// <summary>
        /// One node of the tree from SetAvailableTaskCreationActionsObjects: an action, its display
        /// name, and the objects it can act on.
        /// </summary>
        public class ItemActions
        {
            public ItemAction ItemAction { get; set; }

            public string ItemActionName { get; set; }
            public List<TaskObjects> ActiveTaskObjects { get; set; }

        }
        /// <summary>
        /// Second level of the tree: an object kind with its display name and the references
        /// allowed for it.
        /// </summary>
        public class TaskObjects
        {
            public TaskObject TaskObject { get; set; }

            public string TaskObjectName { get; set; }

            /// <summary>
            /// Sets the available options for what task reference can be selected by task object and project element type
            /// </summary>
            public List<TaskReference> ActiveTaskReferences { get; set; }

        }
        /// <summary>
        /// Leaf of the tree. TaskProjectEle reuses the TaskObject enum for the reference kind, and
        /// TaskRefName is its display text.
        /// </summary>
        public class TaskReference
        {
            public string TaskRefName { get; set; }
            public TaskObject TaskProjectEle { get; set; }
        }
    }
}
