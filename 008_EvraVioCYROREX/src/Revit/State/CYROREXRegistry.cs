/*
 * Keeps Revit model changes in step with local view model lists and a web page. A singleton
 * registry subscribes to the Revit change event and enables the updater; each change batch becomes
 * messages posted to the page and edits of the lists held by RevitStateViewModel. elementRegistry
 * remembers, per element id, the view model and the list it was added to, which lets a deletion
 * known only by its id be removed from the right list. Subscribe and unsubscribe are meant to be
 * called in pairs, since each subscribe adds another handler.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Revit.Convert.UI;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Core.State.Events;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using EvraVio.CYROREX.UI.ViewModel.Revit.Views;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Revit.Commands.Helpers;
using EvraVio.CYROREX.UI.Web2.Models;
using EvraVio.CYROREX.UI.Web2.Pages;
using Newtonsoft.Json;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Analytics.Helper;

namespace EvraVio.CYROREX.Revit.State
{
    public class CYROREXRegistry
    {
        private static CYROREXRegistry instance = new CYROREXRegistry();
        /// <summary>
        /// Starts as the eagerly created static object, but the public setter lets callers replace
        /// the shared registry.
        /// </summary>
        public static CYROREXRegistry Instance { get; set; } = instance;
        /// <summary>
        /// While true, change events are dropped rather than queued, so edits made during the pause
        /// are never sent or applied.
        /// </summary>
        public bool IsUpdaterPaused { get; set; }

        /// <summary>
        /// Only AddElementToListAndRegistry adds entries and only DeleteElementFromRegistry removes
        /// them.
        /// </summary>
        public Dictionary<int, (ElementViewModel elementViewModel, System.Collections.ObjectModel.ObservableCollection<ElementViewModel> targetList)> elementRegistry = new Dictionary<int, (ElementViewModel elementViewModel, System.Collections.ObjectModel.ObservableCollection<ElementViewModel> targetList)>();

        #region Event Subscription
        public void SubscribeToEventsAndUpdater()
        {
            // Subscribing twice without unsubscribing attaches the handler twice, and each change
            // batch would then be processed twice.
            RevitState.RevitChangedEvent += RevitState_RevitChangedEvent;
            RevitState.Updater.EnableUpdater();
        }

        public void UnsubscribeFromEventsAndUpdater()
        {
            RevitState.RevitChangedEvent -= RevitState_RevitChangedEvent;
            RevitState.Updater.DisableUpdater();
        }
        #endregion
        /// <summary>
        /// Deletions are handled first; then RevitViewModelBuilder groups the added and modified
        /// ids by category, and each group is routed to one list, with views handled separately and
        /// unknown categories skipped.
        /// </summary>
        private void RevitState_RevitChangedEvent(object sender, CYROREXRevitChangedEventArgs args)
        {
            try
            {
                if (IsUpdaterPaused) 
                    return;

                var addedElementIds = args.AddedElementIds;
                var modifiedElementIds = args.ModifiedElementIds;
                var deletedElementIds = args.DeletedElementIds;

                // TypeNameHandling.Objects writes a $type property with a simple assembly name for
                // each object, which keeps derived view model types distinguishable once
                // serialized.
                JsonSerializerSettings settings = new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.Objects,
                    TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
                };

                // Deleted elements can no longer be read from the model, so only their ids and the
                // document title are sent, with category -1 standing for no category; each is then
                // taken out of its local list and the registry.
                if (deletedElementIds.Any())
                {
                    // Each stub holds the document title and the id; the title is null when no
                    // document is open, and the empty strings and false fill the remaining
                    // constructor arguments.
                    List<ElementViewModel> testDelDataList = (deletedElementIds.Select(x => new ElementViewModel(RevitState.Document?.Title, x, "", "", false))).ToList();
                    var data = new ElementsTracker(-1, testDelDataList);
                    PostMessage postMsg = new PostMessage(RevitToBlazorFunctions.ReceiveDeleteElements.ToString(), JsonConvert.SerializeObject(data, settings));
                    CYROREXPage.SendMessage(postMsg);
                    foreach (var deletedElementId in deletedElementIds)
                    {
                        DeleteElementFromRegistry(deletedElementId);
                    }
                }

                foreach (var categoryChangesChanges in RevitViewModelBuilder.BuildElementViewModelsForStateChange(addedElementIds, modifiedElementIds))
                {
                    ObservableCollection<ElementViewModel> refreshCollection = null;
                    // Category ids are compared against built-in category values and converter
                    // constants; a group whose id matches none of them reaches the final else and
                    // is skipped without any message.
                    if (categoryChangesChanges.CategoryId == (int)BuiltInCategory.OST_Levels)
                    {
                        refreshCollection = RevitStateViewModel.Instance.Levels;
                    }
                    else if (categoryChangesChanges.CategoryId == EnumToIntConverter.ScopeBoxCategoryEnum)
                    {
                        refreshCollection = RevitStateViewModel.Instance.ScopeBoxes;
                    }
                    else if (categoryChangesChanges.CategoryId == EnumToIntConverter.RoomCategoryEnum)
                    {
                        refreshCollection = RevitStateViewModel.Instance.Rooms;
                    }
                    else if (categoryChangesChanges.CategoryId == (int)BuiltInCategory.OST_Views)
                    {
                        if (categoryChangesChanges.ModifiedElements != null)
                        {
                            var data = new ElementsTracker(categoryChangesChanges.CategoryId, categoryChangesChanges.ModifiedElements);
                            PostMessage postMsg = new PostMessage(RevitToBlazorFunctions.ReceiveModifiedElements.ToString(), JsonConvert.SerializeObject(data, settings));
                            CYROREXPage.SendMessage(postMsg);
                        }
                        if (categoryChangesChanges.AddedElements != null)
                        {
                            var data = new ElementsTracker(categoryChangesChanges.CategoryId, categoryChangesChanges.AddedElements);
                            PostMessage postMsg = new PostMessage(RevitToBlazorFunctions.ReceiveAddedElements.ToString(), JsonConvert.SerializeObject(data, settings));
                            CYROREXPage.SendMessage(postMsg);
                        }
                        // The local view lists are refreshed here; the shared modified and added
                        // handling is skipped so view messages are not sent twice.
                        SortRevitViewViewModels(categoryChangesChanges);
                        continue;
                    }
                    else if (categoryChangesChanges.CategoryId == EnumToIntConverter.SchedulesCategoryEnum)
                    {
                        refreshCollection = RevitStateViewModel.Instance.Schedules;
                    }
                    else if (categoryChangesChanges.CategoryId == EnumToIntConverter.SheetCategoryEnum)
                    {
                        refreshCollection = RevitStateViewModel.Instance.Sheets;
                    }
                    else if (categoryChangesChanges.CategoryId == (int)BuiltInCategory.OST_Assemblies)
                    {
                        refreshCollection = RevitStateViewModel.Instance.Assemblies;
                    }
                    else if (categoryChangesChanges.CategoryId == EnumToIntConverter.TitleBlockCategoryEnum)
                    {
                        refreshCollection = RevitStateViewModel.Instance.TitleBlocks;
                    }
                    else if (categoryChangesChanges.CategoryId == EnumToIntConverter.DimensionCategoryEnum)
                    {
                        refreshCollection = RevitStateViewModel.Instance.DimensionTypes;
                    }
                    else if (categoryChangesChanges.CategoryId == EnumToIntConverter.ViewFamilyTypeEnum)
                    {
                        refreshCollection = RevitStateViewModel.Instance.ViewFamilyTypes;
                    }
                    else if (categoryChangesChanges.CategoryId == EnumToIntConverter.ViewportTypeEnum)
                    {
                        refreshCollection = RevitStateViewModel.Instance.ViewportTypes;
                    }
                    else
                    {
                        continue;
                    }

                    if (categoryChangesChanges.ModifiedElements != null)
                    {
                        var data = new ElementsTracker(categoryChangesChanges.CategoryId, categoryChangesChanges.ModifiedElements);
                        PostMessage postMsg = new PostMessage(RevitToBlazorFunctions.ReceiveModifiedElements.ToString(), JsonConvert.SerializeObject(data, settings));
                        CYROREXPage.SendMessage(postMsg);

                        // Modified items are only repositioned in the chosen list; no registry
                        // entry is created for them.
                        foreach (var vm in categoryChangesChanges.ModifiedElements)
                        {
                            UpdateElementInRegistry(vm, refreshCollection);
                        }
                    }

                    if (categoryChangesChanges.AddedElements != null)
                    {
                        var data = new ElementsTracker(categoryChangesChanges.CategoryId, categoryChangesChanges.AddedElements);
                        PostMessage postMsg = new PostMessage(RevitToBlazorFunctions.ReceiveAddedElements.ToString(), JsonConvert.SerializeObject(data, settings));
                        CYROREXPage.SendMessage(postMsg);

                        // Added elements are announced to the page and passed to the task view
                        // model refresh, but they are not inserted into refreshCollection here.
                        foreach (var elevm in categoryChangesChanges.AddedElements)
                        {
                            //Refresh CYROREX Tasks viewmodel in New CYROREX task Modal
                            ItemInventoryControlViewModel.Instance.RefreshCYROREXTaskViewModels(elevm.ElementId,
                                                                                            (false, elevm, categoryChangesChanges.CategoryId));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the batch is caught and reported as a failed analytics event
                // holding the message and stack trace, so nothing propagates back into the Revit
                // event; changes after the failing point in the batch are not applied.
                EvraVio.CYROREX.Model.CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(Analytics.Enum.EventName.RevitWarningError.ToString(),
                                                                                  AnalyticsEventStatus.Failed,
                                                                                  new List<AnalyticsEventParam>() { new AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(),
                                                                                                                                             AnalyticsHelper.TrimErrorAndGetLine("19ezc:" + e.Message + e.StackTrace)) });
            }
        }

        /// <summary>
        /// One category group is split across several lists by each view model's runtime type. Each
        /// list is sorted by ElementName before the item is updated or added, so an added view is
        /// appended after the sorted items and stays last until the next sort.
        /// </summary>
        private void SortRevitViewViewModels(StateChangeByCategory viewCategoryChanges)
        {
            if (viewCategoryChanges.ModifiedElements != null)
            {
                foreach (var vm in viewCategoryChanges.ModifiedElements)
                {
                    var list = DetermineViewListFromElementViewModel(vm);
                    // Items that are not RevitViewViewModel give a null key.
                    list.Sort(v => (v as RevitViewViewModel)?.ElementName);
                    UpdateElementInRegistry(vm, list);
                }
            }

            if (viewCategoryChanges.AddedElements != null)
            {
                foreach (var vm in viewCategoryChanges.AddedElements)
                {
                    var list = DetermineViewListFromElementViewModel(vm);
                    list.Sort(v => (v as RevitViewViewModel)?.ElementName);
                    AddElementToListAndRegistry(vm, list);
                }
            }
        }

        /// <summary>
        /// Type checks run in order, and anything that matches none of the four types goes to
        /// Views.
        /// </summary>
        private ObservableCollection<ElementViewModel> DetermineViewListFromElementViewModel(ElementViewModel element)
        {
            if (element is RevitLegendViewModel)
            {
                return RevitStateViewModel.Instance.Legends;
            }
            else if (element is RevitScheduleViewModel)
            {
                return RevitStateViewModel.Instance.Schedules;
            }
            else if (element is ViewTemplateViewModel)
            {
                return RevitStateViewModel.Instance.ViewTemplates;
            }
            else if (element is ViewFamilyTypeViewModel)
            {
                return RevitStateViewModel.Instance.ViewFamilyTypes;
            }
            else
            {
                return RevitStateViewModel.Instance.Views;
            }
        }


        public void AddElementToListAndRegistry(ElementViewModel element, ObservableCollection<ElementViewModel> targetList)
        {
            // The item is always appended, even when its id is already registered; in that case
            // the registry keeps the first view model and list, so a later delete removes only one
            // matching item, and only from that first list.
            targetList.Add(element);
            if (!this.elementRegistry.ContainsKey(element.ElementId))
            {
                this.elementRegistry.Add(element.ElementId, (element, targetList));
            }
        }

        /// <summary>
        /// Despite its name, only the list changes; elementRegistry is neither read nor written.
        /// </summary>
        private void UpdateElementInRegistry(ElementViewModel element, ObservableCollection<ElementViewModel> targetList)
        {
            // IndexOf and Remove match by the collection's equality for ElementViewModel. Example:
            // list [A, B, C] with B modified finds index 1, removes it to give [A, C], then
            // inserts at 1 for [A, B, C], raising remove and add notifications; if B is not found,
            // the index becomes Count (3) and B is appended.
            var foundIndex = targetList.IndexOf(element);

            if (foundIndex == -1)
            {
                foundIndex = targetList.Count;
            }
            else
            {
                targetList.Remove(element);
            }

            targetList.Insert(foundIndex, element);
        }

        private bool DeleteElementFromRegistry(int elementId)
        {
            // Ids never registered through AddElementToListAndRegistry return false and leave
            // every list untouched.
            if (!this.elementRegistry.ContainsKey(elementId))
            {
                return false;
            }

            var list = this.elementRegistry[elementId].targetList;
            // Only the first item with the id is removed; when none is found, Remove gets null and
            // the list is unchanged.
            list.Remove(list?.Where(e => e.ElementId == elementId).FirstOrDefault());

            // Reached only for a registered id, so this returns true.
            return this.elementRegistry.Remove(elementId);
        }
    }
}
