/*
 * Exposes the Revit-side actions that the Blazor panel calls through IRevitBlazorConnector, and
 * sends answers back with CYROREXPage.SendMessage, pairing a RevitToBlazorFunctions name with a
 * string payload. Preference setters parse a string, update the shared CYROREXState.Instance and
 * persist it with SaveUserUIPreferences. Work that must run in Revit's context, such as
 * interactive picking, saving items or switching models, is wrapped in a RevitExecutionQueue
 * action. Those actions send their results as messages instead of returning them. Copilot and
 * quick-start calls are forwarded to two helper instances, and ribbon and task changes go through
 * RevitState and CYROREXExtApp.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Core;
using EvraVio.CYROREX.Core.CommandQueue;
using EvraVio.CYROREX.Core.RibbonManagement;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.PremadeItems;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Model.UI;
using EvraVio.CYROREX.Revit.Commands;
using EvraVio.CYROREX.Revit.Commands.Helpers;
using EvraVio.CYROREX.Revit.Convert.UI;
using EvraVio.CYROREX.Revit.Core.Commands;
using EvraVio.CYROREX.Revit.Revit.RevitBlazorConnectors;
using EvraVio.CYROREX.Revit.State;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using EvraVio.CYROREX.UI.Web2.Models;
using EvraVio.CYROREX.UI.Web2.Pages;
using Newtonsoft.Json;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Revit.Convert.Units;
using EvraVio.CYROREX.Model.Utilities;

namespace EvraVio.CYROREX.Revit
{
  /// <summary>
  /// Apart from the two forwarding helpers, the class keeps no state of its own and reads or writes
  /// the shared RevitState and CYROREXState singletons.
  /// </summary>
  public class RevitBlazorRevitSide : IRevitBlazorConnector
  {
    /// <summary>
    /// Receives every copilot call unchanged, so run, cancel, history and trial usage all share one
    /// instance.
    /// </summary>
    private readonly RevitBlazorCopilotSide _copilotSide = new RevitBlazorCopilotSide();
    private readonly RevitBlazorQuickStartButtons _quickStartSide = new RevitBlazorQuickStartButtons();

    /// <summary>
    /// bool.TryParse accepts "true" or "false" in any letter case. Any other text leaves the flag
    /// unchanged and is only logged, so nothing is saved.
    /// </summary>
    public void DismissGetStartedQuicklyButton(string dismissGetStartedQuickly)
    {
      if (bool.TryParse(dismissGetStartedQuickly, out var result))
      {
        CYROREXState.Instance.IsGetStartedButtonsDismissed = result;
        CYROREXState.Instance.SaveUserUIPreferences();
        DebugLogger.Log($"IsGetStartedButtonsDismissed: {result}");
      }
      else
      {
        DebugLogger.Log($"IsGetStartedButtonsDismissed Failed: {dismissGetStartedQuickly}");
      }
    }

    /// <summary>
    /// Uses the same parse, set and save pattern as the get-started flag, so an unparsable value
    /// changes no state.
    /// </summary>
    public void DismissTaskBundleReport(string dismissTaskBundleReport)
    {
      if (bool.TryParse(dismissTaskBundleReport, out var result))
      {
        CYROREXState.Instance.IsTaskBundleReportDismissed = result;
        CYROREXState.Instance.SaveUserUIPreferences();
        DebugLogger.Log($"DismissTaskBundleReport: {result}");
      }
      else
      {
        DebugLogger.Log($"DismissTaskBundleReport Failed: {dismissTaskBundleReport}");
      }
    }

    /// <summary>
    /// The string must match a LanguageType name exactly, because this overload of Enum.TryParse is
    /// case-sensitive. Only a successful parse is saved.
    /// </summary>
    public void UILanguageChanged(string newLanguage)
    {
      if (Enum.TryParse<LanguageType>(newLanguage, out var newLanguageType))
      {
        CYROREXState.Instance.UILanguage = newLanguageType;
        CYROREXState.Instance.SaveUserUIPreferences();
        DebugLogger.Log("UILanguageChanged: " + newLanguage);
      }
      else
      {
        DebugLogger.Log("UILanguageChanged Failed: " + newLanguage);
      }
    }

    /// <summary>
    /// Returns a two-item list of a category code followed by the view's UniqueId, or an empty list
    /// when there is no view. Document.ActiveView is read first and is replaced by the active
    /// graphical view when a UI application is available.
    /// </summary>
    public List<string> GetActiveViewOrSheet()
    {
      var activeView = RevitState.Document.ActiveView;
      if (RevitState.UiApplication != null)
        activeView = RevitState.UiApplication.ActiveUIDocument.ActiveGraphicalView;

      if (activeView == null)
        return new List<string>();

      var activeViewParams = new List<string>();
      // Sheets report the sheet category code from EnumToIntConverter. Every other view kind
      // reports OST_Views as an integer, so a floor plan yields that code plus its UniqueId.
      if (activeView is ViewSheet)
        activeViewParams.Add(EnumToIntConverter.SheetCategoryEnum.ToString());
      else
        activeViewParams.Add(((int)BuiltInCategory.OST_Views).ToString());

      activeViewParams.Add(activeView.UniqueId);

      return activeViewParams;
    }

    /// <summary>
    /// Works on the current selection without prompting. The first item is always the requested
    /// category, followed by the UniqueIds of matching selected elements. Any exception returns an
    /// empty list with no header, which the caller can tell apart from a selection with no match.
    /// </summary>
    public List<string> GetPickViewsOrSheets(int category)
    {
      try
      {
        var viewsOrSheetsIds = new List<string> { category.ToString() };
        var elementIds = new UIDocument(RevitState.Document).Selection.GetElementIds().ToList();

        if (!elementIds.Any())
          return viewsOrSheetsIds;

        var elements = elementIds.Select(i => RevitState.Document.GetElement(i)).ToList();
        // This reassignment drops the category header. The header is put back at the front further
        // down, after viewport ids have been merged in.
        viewsOrSheetsIds = elements
          .Where(s => s != null && s.Category.Id.GetElementIdInteger().Equals(category))
          .Select(x => x.UniqueId).ToList();

        // When views are requested, a selected viewport on a sheet counts as selecting the view it
        // shows. The Contains check keeps a view that was also selected directly from appearing
        // twice.
        if (category.Equals((int)BuiltInCategory.OST_Views))
        {
          var viewports = elements.OfType<Viewport>().ToList();
          if (viewports.Any())
          {
            viewsOrSheetsIds.AddRange(viewports.Where(v => !viewsOrSheetsIds.Contains(RevitState.Document.GetElement(v.ViewId).UniqueId)).Select(x => RevitState.Document.GetElement(x.ViewId).UniqueId));
          }
        }

        // A selection with no matching element gives the same header-only answer as an empty
        // selection.
        if (!viewsOrSheetsIds.Any())
          return new List<string> { category.ToString() };

        viewsOrSheetsIds.Insert(0, category.ToString());
        return viewsOrSheetsIds;
      }
      catch (Exception)
      {
        // ignored
      }

      return new List<string>();
    }

    /// <summary>
    /// A category of -1 returns without sending any message. Otherwise an interactive multi-pick
    /// limited by SelectElementsFilter is queued. Its answer arrives as a ReceivePickElements JSON
    /// array in the form [category, listVMGuid, uniqueIds...].
    /// </summary>
    public void PickElements(int category, string listVMGuid)
    {
      try
      {
        var elementsSelectedManually = new List<string>();

        if (category == -1)
        {
          return;
        }
  
        var uiDocument = new UIDocument(RevitState.Document);
        var categoryFilter = new SelectElementsFilter(category);
        IList<Reference> referenceElements = new List<Reference>();

        RevitExecutionQueue.Enqueue(() =>
        {
#pragma warning disable IDE0079
#pragma warning disable CA1031
          try
          {
            // PickObjects throws when the user cancels. The catch closes the Blazor pick dialog,
            // and execution then continues with the empty reference list, so an empty
            // ReceivePickElements array is also sent.
            referenceElements = uiDocument.Selection.PickObjects(ObjectType.Element, categoryFilter);
          }
          catch (Exception)
          {
            CYROREXPage.SendMessage(new(RevitToBlazorFunctions.ClosePickElementsDialog.ToString(), ""));
          }
#pragma warning restore CA1031
#pragma warning restore IDE0079
          // References are turned into integer ids in reverse order of what PickObjects returned.
          // They are turned back into ElementIds through a long below.
          var elementIds = referenceElements
            .Where(r => r.ElementId != null)          // ensure valid reference
            .Select(r => r.ElementId.GetElementIdInteger())
            .Reverse().ToList();           // convert to int

          var jsonSerializerSettings = new JsonSerializerSettings
          {
            TypeNameHandling = TypeNameHandling.Objects,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
          };

          // An empty pick sends an empty array with neither the category nor the list GUID, so the
          // receiver gets no header to route it by.
          if (!elementIds.Any())
          {
            CYROREXPage.SendMessage(new(RevitToBlazorFunctions.ReceivePickElements.ToString(), JsonConvert.SerializeObject(elementsSelectedManually, jsonSerializerSettings)));
            return;
          }

          foreach (var id in elementIds)
          {
            long elementIdValue = id;
            var selectedElement = RevitState.Document.GetElement(new ElementId(elementIdValue));
            if (selectedElement != null)
              elementsSelectedManually.Add(selectedElement.UniqueId);
          }
          // Two inserts at index 0 put the headers in order. The GUID goes in first and is then
          // pushed to index 1 by the category, giving [category, guid, id...].
          elementsSelectedManually.Insert(0, listVMGuid);
          elementsSelectedManually.Insert(0, category.ToString());
          CYROREXPage.SendMessage(new(RevitToBlazorFunctions.ReceivePickElements.ToString(), JsonConvert.SerializeObject(elementsSelectedManually, jsonSerializerSettings)));
        });
      }
#pragma warning disable IDE0079
#pragma warning disable CA1031
      catch (Exception)
#pragma warning restore CA1031
#pragma warning restore IDE0079
      {
        // Only failures raised while preparing the request, before or during the enqueue, reach
        // this catch. The UI is then told to close its pick dialog.
        CYROREXPage.SendMessage(new(RevitToBlazorFunctions.ClosePickElementsDialog.ToString(), ""));
      }
    }

    public void FinishOrCancelButtonRevit(string value)
    {
      RevitBlazorHelpers.FinishOrCancelSelection(value);
    }

    /// <summary>
    /// Returns nothing unless the list has a filter set with at least one filter. Before filtering,
    /// it overwrites the caller's FilterSet.Category with the first filter's CategoryId, so the
    /// passed object is changed.
    /// </summary>
    public List<string> GetFilteredElements(ElementSelectionList list)
    {
      if (list.FilterSet == null)
        return [];

      if (!list.FilterSet.Filters.Any())
        return [];
      
      if (list.FilterSet.Filters.Any())
      {
        list.FilterSet.Category = list.FilterSet.Filters.FirstOrDefault().CategoryId;
      }
      
      return FilterElementsHelper.GetFilterElementsBasedOnElementSelectionList(list).Select(e => e.UniqueId).ToList();
    }

    /// <summary>
    /// Parameter view models are sorted by name with the default string comparer. They are
    /// serialized with $type names so the receiver can restore the concrete types.
    /// </summary>
    public string GetParametersFromCategory(int category)
    {
      var parameters = ParameterViewModelBuilder
        .GetParameterViewModelsForCategory(category, false)
        .OrderBy(x => x.ParameterName).ToList();

      var jsonSerializerSettings = new JsonSerializerSettings
      {
        TypeNameHandling = TypeNameHandling.Objects,
        TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
      };
      return JsonConvert.SerializeObject(parameters, jsonSerializerSettings);

    }

    /// <summary>
    /// An invalid string keeps the current Active Mode and only logs the failure.
    /// </summary>
    public void SetActiveMode(string setActiveMode)
    {
      if (bool.TryParse(setActiveMode, out var result))
      {
        // User explicitly set the Active Mode for this CYROREX Panel usage
        CYROREXState.Instance.IsActiveModeEnabled = result;
        // Save in UI preferences
        CYROREXState.Instance.SaveUserUIPreferences();
        DebugLogger.Log($"SetActiveMode: {result}");
      }
      else
      {
        DebugLogger.Log("SetActiveMode Failed: " + setActiveMode);
      }
    }
    
    public void RunTask(CYROREXTask cyrorexTask)
    {
      TaskBundleExecuteHelper.ExecuteTask(cyrorexTask, false);
    }
    
    /// <summary>
    /// Saving and closing happen together inside the queued action, so the panel closes only after
    /// the items were written. If queuing itself fails, the panel is still closed.
    /// </summary>
    public void SaveTasks(CYROREXItemList cyrorexItemList)
    {
      try
      {
        RevitExecutionQueue.Enqueue(() =>
        {
          DocumentStateManager.SaveItems(RevitState.Document, cyrorexItemList);
          OpenUICommand.CloseVisibleUI();
        });
      }
#pragma warning disable IDE0079
#pragma warning disable CA1031
      catch (Exception)
#pragma warning restore CA1031
#pragma warning restore IDE0079
      {
        OpenUICommand.CloseVisibleUI();
      }
    }

    /// <summary>
    /// Runs when the active model changes. The library of default tasks is built before queuing if
    /// it is still null. The queued action stores the list into the previous document, reloads
    /// items for the new one and pushes fresh state to the UI.
    /// </summary>
    public void SaveTasksAndChangeModel(CYROREXItemList cyrorexItemList)
    {
      try
      {
        ItemInventoryControlViewModel.Instance.LibraryOfCYROREXTasks ??= CYROREXTaskDocumentBuilder.BuildDefaultDocumentItems();

        RevitExecutionQueue.Enqueue(() =>
        {
          // Save what left in the previous document
          if (RevitState.PreviousDocument.IsValidObject)
            DocumentStateManager.SaveItems(RevitState.PreviousDocument, cyrorexItemList);
          // Family and linked documents stop the action here. In that case no state messages and
          // no SetFinalizeInitiation are sent.
          if (RevitState.Document.IsFamilyDocument)
            return;
          if (RevitState.Document.IsLinked)
            return;
          CYROREXState.Instance.RevitCYROREXUnit = RevitDisplayUnitConverter.ConvertRevitUnitsToCYROREXRevitUnits(RevitState.Document.DisplayUnitSystem);
          // Both languages are reset from Revit's application language, which replaces any UI
          // language the user chose through UILanguageChanged.
          CYROREXState.Instance.UILanguage = LanguageRevitConverter.ConvertRevitLanguageToCYROREXLanguage(RevitState.UiApplication.Application.Language);
          CYROREXState.Instance.RevitLanguage = LanguageRevitConverter.ConvertRevitLanguageToCYROREXLanguage(RevitState.UiApplication.Application.Language);
          
          // Change the Model
          CYROREXExtApp.CreateOrLoadCYROREXItemsQueueNotWait(RevitState.Document);
          
          var jsonSerializerSettings = new JsonSerializerSettings
          {
            TypeNameHandling = TypeNameHandling.Objects,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
          };

          // send CYROREX State
          var cyrorexStateJson = JsonConvert.SerializeObject(CYROREXState.Instance);
          CYROREXPage.SendMessage(new(RevitToBlazorFunctions.SetCYROREXState.ToString(), cyrorexStateJson));

          // send analytics
          var analyticsJson = JsonConvert.SerializeObject(CYROREXState.Instance.AppAnalytics.AnalyticsPoster, jsonSerializerSettings);
          CYROREXPage.SendMessage(new(RevitToBlazorFunctions.SetAnalyticsPosterProperties.ToString(), analyticsJson));
          
          // Send RevitStateViewModel
          var revitStateViewModelJson = JsonConvert.SerializeObject(RevitStateViewModel.Instance);
          CYROREXPage.SendMessage(new(RevitToBlazorFunctions.SetRevitState.ToString(), revitStateViewModelJson));
          
          // Send the CYROREXItemList
          var itemsJson = JsonConvert.SerializeObject(RevitState.CYROREXItemList, jsonSerializerSettings);
          CYROREXPage.SendMessage(new(RevitToBlazorFunctions.SetCYROREXItemList.ToString(), itemsJson));
          
          // Signal that the document change is done
          CYROREXPage.SendMessage(new(RevitToBlazorFunctions.SetFinalizeInitiation.ToString(), $"{true}"));
        });
      }
#pragma warning disable IDE0079
#pragma warning disable CA1031
      catch (Exception)
#pragma warning restore CA1031
#pragma warning restore IDE0079
      {
        OpenUICommand.CloseVisibleUI();
      }
    }
    
    public void RunBundle(CYROREXBundle cyrorexBundle)
    {
      TaskBundleExecuteHelper.ExecuteBundle(cyrorexBundle, false);
    }
    
    /// <summary>
    /// Only forwards the request. The method contains no await, so it runs synchronously to
    /// completion.
    /// </summary>
    public async void RunCopilotTask(string request)
    {
      _copilotSide.RunCopilotTask(request);
    }
    
    public async void CancelCopilotRun()
    {
      _copilotSide.CancelCopilotRun();
    }
    
    public void ClearCopilotConversationHistory()
    {
      _copilotSide.ClearCopilotConversationHistory();
    }

    public void SetTrialAssistantUsage(string usage)
    {
      _copilotSide.SetTrialAssistantUsage(usage);
    }
    
    /// <summary>
    /// IsTaskInRibbon describes the current state: true removes the task from the ribbon and false
    /// adds it. Every reply uses the form "&lt;itemId&gt;///&lt;bool&gt;". The flag is True only
    /// after a successful add, and False after a removal or a rejected add.
    /// </summary>
    public void AddOrDeleteTaskToRibbon(CYROREXTask cyrorexTask)
    {
      try
      {
        if (cyrorexTask.IsTaskInRibbon)
        {
          var ribbonButtonTaskWrapper = RevitState.RibbonButtonsTaskWrappers
            .FirstOrDefault(x => x.TaskGuid.Equals(cyrorexTask.CYROREXItemId));
          if (ribbonButtonTaskWrapper == null)
          {
            CYROREXPage.SendMessage(new(RevitToBlazorFunctions.TaskAddedSuccessfullyToTheRibbon.ToString(), $"{cyrorexTask.CYROREXItemId.ToString()}///{false}"));
            return;
          }
          
          // Removal hides the button and clears its command rather than deleting it, so the
          // wrapper can be found again by FindAvailableRibbonButton.
          ribbonButtonTaskWrapper.RibbonItem.Visible = false;
          ribbonButtonTaskWrapper.TaskCommand = null;
          CYROREXPage.SendMessage(new(RevitToBlazorFunctions.TaskAddedSuccessfullyToTheRibbon.ToString(), $"{cyrorexTask.CYROREXItemId.ToString()}///{false}"));
        }
        else
        {
          // Check if the task cannot be used
          if (cyrorexTask.Action == ItemAction.Bundle)
          {
            OpenSnackBar("Task cannot be added to ribbon.", ReportType.Fail);
            CYROREXPage.SendMessage(new(RevitToBlazorFunctions.TaskAddedSuccessfullyToTheRibbon.ToString(), $"{cyrorexTask.CYROREXItemId.ToString()}///{false}"));
            return;
          }

          // Set it up
          var ribbonButtonWrapper = RibbonButtonTaskWrapper.FindAvailableRibbonButton();

          // A null wrapper means every ribbon task button is already in use.
          if (ribbonButtonWrapper == null)
          {
            OpenSnackBar("There are no more CYROREX Task Buttons available", ReportType.Fail);
            CYROREXPage.SendMessage(new(RevitToBlazorFunctions.TaskAddedSuccessfullyToTheRibbon.ToString(), $"{cyrorexTask.CYROREXItemId.ToString()}///{false}"));
            return;
          }

          CYROREXExtApp.UpdateRibbonProperties(cyrorexTask, ribbonButtonWrapper);
          CYROREXPage.SendMessage(new(RevitToBlazorFunctions.TaskAddedSuccessfullyToTheRibbon.ToString(), $"{cyrorexTask.CYROREXItemId.ToString()}///{true}"));

          // The stored list is updated only on a successful add. A removal leaves the list entry
          // as it was.
          UpdateTaskInCYROREXItemList(cyrorexTask);
        }
      }
#pragma warning disable IDE0079
#pragma warning disable CA1031
      catch (Exception e)
#pragma warning restore CA1031
#pragma warning restore IDE0079
      {
        // Failures are posted as a RevitWarningError analytics event, with the message and stack
        // trace prefixed by a fixed tag. No ribbon reply is sent on this path, only the snackbar.
        CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(EventName.RevitWarningError.ToString(), AnalyticsEventStatus.Failed,
          [new AnalyticsEventParam($"{EventProperty.Message}", AnalyticsHelper.TrimErrorAndGetLine($"fa86z:" + e.Message + e.StackTrace))], true, false);

        OpenSnackBar("Adding to Ribbon Failed", ReportType.Fail);
      }
    }

    /// <summary>
    /// Replaces the first task with the same item id in place, keeping its position. For example,
    /// with the old entry at index 3, Insert puts the new task at 3 and pushes the old one to 4,
    /// and RemoveAt(4) drops it. An unknown id leaves the list unchanged.
    /// </summary>
    private static void UpdateTaskInCYROREXItemList(CYROREXTask cyrorexTask)
    {
      var item = RevitState.CYROREXItemList.Tasks.FirstOrDefault(x => x.CYROREXItemId.Equals(cyrorexTask.CYROREXItemId));
      if (item == null)
        return;

      var index = RevitState.CYROREXItemList.Tasks.IndexOf(item);
      RevitState.CYROREXItemList.Tasks.Insert(index, cyrorexTask);
      RevitState.CYROREXItemList.Tasks.RemoveAt(index + 1);
    }

    /// <summary>
    /// Any exception from the quick-start helper is turned into a failure snackbar instead of
    /// reaching the caller.
    /// </summary>
    public void GetStartedQuicklyButtonClicked(string buttonClicked)
    {
      try
      {
        _quickStartSide.GetStartedQuicklyButtonClicked(buttonClicked);
      }
#pragma warning disable IDE0079
#pragma warning disable CA1031
      catch (Exception)
#pragma warning restore CA1031
#pragma warning restore IDE0079
      {
        OpenSnackBar("Something went wrong with the button click. Please try again.", ReportType.Fail);
      }
    }

    /// <summary>
    /// Converts each filter of the given schedule into a RoomScheduleFilter whose filter category
    /// is always the room category. An empty id returns an empty list without touching the
    /// document.
    /// </summary>
    public List<RoomScheduleFilter> GetFiltersFromSchedule(string uniqueIdSchedule)
    {
      var roomScheduleFilters = new List<RoomScheduleFilter>();
      if (string.IsNullOrEmpty(uniqueIdSchedule))
        return roomScheduleFilters;

      var scheduleFilterSetViewModel = CreateScheduleFilterSetViewModelsBasedOnSelectedSchedule(uniqueIdSchedule);
      var filters = new List<RoomScheduleFilter>();

      foreach (var existingScheduleFilter in scheduleFilterSetViewModel.ExistingScheduleFilters)
      {
        filters.Add(new RoomScheduleFilter(
          existingScheduleFilter.ParameterFilterSelectedName,
          existingScheduleFilter.Value,
          false,
          new CYROREXFilter
          {
            CategoryId = EnumToIntConverter.RoomCategoryEnum, // Only if room space as category!
            ParameterName = existingScheduleFilter.ParameterSelected?.ParameterName,
          }
        )
        {
          Evaluator = existingScheduleFilter.Evaluator,
          IsReadOnly = existingScheduleFilter.IsReadOnly
        });
      }

      return filters;
    }
    
    /// <summary>
    /// Returns an empty view model when the id is not a schedule, the schedule has no definition,
    /// or it has no filters. Each filter is matched to a schedule field by integer field id, and
    /// filters without a matching field are skipped.
    /// </summary>
    public static ScheduleFilterSetViewModel CreateScheduleFilterSetViewModelsBasedOnSelectedSchedule(string uniqueId)
    {
      var existingScheduleFilters = new ObservableCollection<ScheduleFilterViewModel>();

      if (RevitState.Document.GetElement(uniqueId) is not ViewSchedule viewSchedule)
        return new ScheduleFilterSetViewModel();

      var scheduleDefinition = viewSchedule.Definition;
      if (scheduleDefinition == null)
        return new ScheduleFilterSetViewModel();

      if (!scheduleDefinition.GetFilters().Any())
        return new ScheduleFilterSetViewModel();

      var scheduleFields = ViewUtil.GetScheduleFields(scheduleDefinition);
      foreach (var scheduleFilter in scheduleDefinition.GetFilters())
      {
        if (scheduleFilter == null)
          continue;

        if (scheduleFilter.FieldId == null)
          continue;

        var scheduleField = scheduleFields.FirstOrDefault(x => x.FieldId.GetElementIdInteger().Equals(scheduleFilter.FieldId.GetElementIdInteger()));

        if (scheduleField == null)
          continue;

        var parameterFilterSelected = scheduleField.GetName();
        var isRoomScheduleList = false;

        // Because && binds tighter than ||, a filter counts as a room filter in two cases. The
        // first is when its field name contains the localized room prefix followed by ": ". The
        // second is when the schedule has a valid category id equal to the room category.
        if (parameterFilterSelected.Contains($"{LanguageConverter.RoomString()}: ")
            || scheduleDefinition.CategoryId != ElementId.InvalidElementId && scheduleDefinition.CategoryId.GetElementIdInteger().Equals(EnumToIntConverter.RoomCategoryEnum))
        {
          isRoomScheduleList = true;
        }

        // Room filters get RoomValuesChecked and stay editable. All other filters are marked
        // read-only.
        var scheduleFilterViewModel = new ScheduleFilterViewModel
        {
          ParameterFilterSelectedName = parameterFilterSelected,
          Evaluator = scheduleFilter.FilterType.ToString(),
          Value = ViewUtil.GetScheduleFilterValue(scheduleFilter),
          RoomValuesChecked = isRoomScheduleList,
          IsReadOnly = !isRoomScheduleList
        };

        var valueBool = !scheduleFilterViewModel.IsReadOnly && !scheduleFilterViewModel.RoomValuesChecked;
        scheduleFilterViewModel.IsValueTextBoxEnabled = valueBool;

        existingScheduleFilters.Add(scheduleFilterViewModel);
      }

      var scheduleFilterSetViewModel = new ScheduleFilterSetViewModel { ExistingScheduleFilters = existingScheduleFilters };
      return scheduleFilterSetViewModel;
    }
    
    /// <summary>
    /// The snackbar message is serialized with default settings, so it carries no $type names.
    /// </summary>
    public static void OpenSnackBar(string messageString, ReportType reportType)
    {
      var snackBarMessage = new SnackBarMessage
      {
        Message = messageString,
        ReportType = reportType,
      };
      var snackBarMessageJson = JsonConvert.SerializeObject(snackBarMessage);
      
      CYROREXPage.SendMessage(new(RevitToBlazorFunctions.OpenSnackBar.ToString(), snackBarMessageJson));
    }
    
    /// <summary>
    /// Fills in missing log data before sending it. A default timestamp becomes the local time.
    /// Durations of zero or less are rolled up from child logs, while positive durations are kept.
    /// </summary>
    public static void AddCYROREXLog(CYROREXLog cyrorexLog)
    {
      if (cyrorexLog.DateTime == default)
        cyrorexLog.DateTime = DateTime.Now;

      if (cyrorexLog.BundleTaskLogs != null)
      {
        foreach (var bundleTaskLog in cyrorexLog.BundleTaskLogs)
        {
          // A bundle entry is skipped unless its duration is zero or negative and it has task
          // logs. For example, an entry at 0 with tasks of 100 and 200 ms becomes 300.
          if (!(bundleTaskLog.DurationMs <= 0) || bundleTaskLog.TaskLogs == null)
            continue;
          
          bundleTaskLog.DurationMs = bundleTaskLog.TaskLogs.Sum(log => log.DurationMs);
        }

        // This sum runs after the bundle entries were filled. Bundles of 300 and 50 ms therefore
        // give the log a total of 350 ms.
        if (cyrorexLog.DurationMs <= 0)
          cyrorexLog.DurationMs = cyrorexLog.BundleTaskLogs.Sum(log => log.DurationMs);
      }

      // Plain task logs are used only when the bundle roll-up left the duration at zero or below.
      if (cyrorexLog.DurationMs <= 0 && cyrorexLog.TaskLogs != null)
        cyrorexLog.DurationMs = cyrorexLog.TaskLogs.Sum(log => log.DurationMs);

      var jsonSerializerSettings = new JsonSerializerSettings
      {
        TypeNameHandling = TypeNameHandling.Objects,
        TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
      };
      CYROREXPage.SendMessage(new(RevitToBlazorFunctions.SendCYROREXLog.ToString(), JsonConvert.SerializeObject(cyrorexLog, jsonSerializerSettings)));
    }
  }
}
